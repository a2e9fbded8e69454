/*
 * Tests the transverse settings logic and two helpers without any network. Each test instance gets
 * a TransverseLogic on its own data folder name, so saved user, beta tester and black list data
 * start empty. Tests save entities and read them back field by field. They also look up cultures
 * by codes and by id, check email address validation on several inputs, and check that reading
 * transfert parameters from a missing file gives defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BusinessEntities.TransverseEntities;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.TransverseBLL;
using BusinessLogicLayer.Utils;
using DataAccessLayer.WebcamDAL;
using Xunit;

namespace Kipicam.Tests
{
    public class TransverseLogicTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so the fresh GUID gives every test a
        /// separate data folder and no saved state carries over between tests.
        /// </summary>
        private readonly ITransverseLogic _transverseLogic = new TransverseLogic("KipicamTests", Guid.NewGuid().ToString());

        [Fact]
        public void UserAndBetaTesterAreSavedAndReadBack()
        {
            // Before anything is saved, reading gives entities with default values rather than
            // null: an empty Id and a null Pseudo.
            Assert.Equal(Guid.Empty, this._transverseLogic.GetUserInfos().Id);
            Assert.Null(this._transverseLogic.GetBetaTesterInfos().Pseudo);

            Guid userId = Guid.NewGuid();
            this._transverseLogic.SaveUserInfos(new AppUserInfosEntity { Id = userId, Pseudo = "camille", Email = "camille@example.org", CultureId = 2, SpyModeActivated = true, HotKeySpyModeExit = "F11" });
            this._transverseLogic.SaveBetaTesterInfos(new BetaTesterInfosDataEntity { Pseudo = "beta", Ak = "KEY" });

            AppUserInfosEntity user = this._transverseLogic.GetUserInfos();
            Assert.Equal(userId, user.Id);
            Assert.Equal("camille@example.org", user.Email);
            Assert.Equal(2, user.CultureId);
            Assert.True(user.SpyModeActivated);
            Assert.Equal("F11", user.HotKeySpyModeExit);
            BetaTesterInfosDataEntity betaTester = this._transverseLogic.GetBetaTesterInfos();
            Assert.Equal("beta", betaTester.Pseudo);
            Assert.Equal("KEY", betaTester.Ak);
        }

        [Fact]
        public void CulturesAreFoundByCodesAndById()
        {
            CultureEntity french = this._transverseLogic.GetCultureByLanguageCodeAndCountryCode("fr", "FR");
            CultureEntity english = this._transverseLogic.GetCultureByLanguageCodeAndCountryCode("en", "US");
            Assert.Equal("FR", french.Country.Code2);
            Assert.Equal("en", english.Language.Code);
            Assert.NotEqual(french.Id, english.Id);
            // Assert.Same requires the lookup by id to return the very object that the lookup by
            // codes returned, not an equal copy.
            Assert.Same(english, this._transverseLogic.GetCultureById(english.Id));
            // Exactly two cultures are expected, the French one and the US English one found
            // above.
            Assert.Equal(2, this._transverseLogic.GetAllCultures().Count);
            // A valid language paired with a country it is not combined with finds nothing, and id
            // 0 matches no culture.
            Assert.Null(this._transverseLogic.GetCultureByLanguageCodeAndCountryCode("fr", "US"));
            Assert.Null(this._transverseLogic.GetCultureById(0));
        }

        [Fact]
        public void BlackListIsWrittenAndRead()
        {
            Assert.Empty(this._transverseLogic.GetUsersBlackListed());
            Guid appId = Guid.NewGuid();
            this._transverseLogic.SaveUsersBlackListed(new List<UserBlackListed>
            {
                new UserBlackListed { Id = 7, AppId = appId, Fonctionality = BlackListFunctionality.WEBCAM_USE_DEFAULT_SMTP, Type = BlackListType.BLOCKING, Message = "Bloqué" }
            });

            // Assert.Single fails unless exactly one entry was read back, and it returns that
            // entry for the field checks.
            UserBlackListed entry = Assert.Single(this._transverseLogic.GetUsersBlackListed());
            Assert.Equal(appId, entry.AppId);
            Assert.Equal(BlackListFunctionality.WEBCAM_USE_DEFAULT_SMTP, entry.Fonctionality);
            Assert.Equal(BlackListType.BLOCKING, entry.Type);
            Assert.Equal("Bloqué", entry.Message);
        }

        /// <summary>
        /// The cases cover a well-formed address, empty and null input, a missing at sign, an empty
        /// domain and a domain without a dot; all but the first must be refused.
        /// </summary>
        [Theory]
        [InlineData("camille@example.org", true)]
        [InlineData("", false)]
        [InlineData(null, false)]
        [InlineData("camille.example.org", false)]
        [InlineData("camille@", false)]
        [InlineData("camille@example", false)]
        public void EmailAddressesAreAcceptedOrRefused(string emailAddress, bool isValid)
        {
            Assert.Equal(isValid, EmailServiceUtils.ValidateEmailAddress(emailAddress));
        }

        [Fact]
        public void TransfertParametersHaveDefaultsWhenTheFileIsMissing()
        {
            IWebcamAccess webcamAccess = WebcamAccess.Instance;
            // The file name is a fresh GUID in the temp folder, so no such file exists, and the
            // expected FTP port 21 and rolling maximum 50 must come from the deserializer's
            // defaults.
            CameraTransfertParameters parameters = webcamAccess.DeserializeCameraTransfertParametersEntity(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            Assert.Equal(21, parameters.FtpPort);
            Assert.Equal(50, parameters.MaxRollingNumber);
        }
    }
}
