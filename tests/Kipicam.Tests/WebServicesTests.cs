/*
 * Runs the program's web request helpers against the local web services server. The
 * WebServicesStandIn fixture starts that server once for the class and points Settings at it.
 * Tests cover the registration code round trip, refusal of an activation key with and without a
 * reachable service, fetching the default SMTP account, and loading the black list filtered to the
 * current user.
 */
using System;
using BusinessEntities.TransverseEntities;
using BusinessEntities.WebcamEntities;
using BusinessLogicLayer.TransverseBLL;
using Home.Properties;
using Home.Utils;
using Xunit;

namespace Kipicam.Tests
{
    public class WebServicesTests : IClassFixture<WebServicesStandIn>
    {
        private readonly WebServicesStandIn _webServices;

        public WebServicesTests(WebServicesStandIn webServices)
        {
            this._webServices = webServices;
        }

        [Fact]
        public void RegistrationCodeIsSentThenOnlyTheRightCodeIsValidated()
        {
            AppUserInfosEntity user = new AppUserInfosEntity { Id = Guid.NewGuid(), Pseudo = "camille", Email = "camille@kipicam.example" };

            Assert.True(WebRequestService.SendRegistrationCheckingCode(Settings.Default.RegistrationSendCheckingCodeWebServiceUri, user, true));
            // The server prints a line that holds the email address; the sixth space-separated
            // word of that line is taken as the code that was sent.
            string sentCode = this._webServices.WaitForOutput(user.Email).Split(' ')[5];
            // Picks a code that must differ from the sent one, so the first validation has to fail
            // before the real code is tried.
            user.Code = sentCode == "000000" ? "111111" : "000000";
            Assert.False(WebRequestService.ValidateRegistrationCheckingCode(Settings.Default.RegistrationValidateCheckingCodeWebServiceUri, user));
            user.Code = sentCode;
            Assert.True(WebRequestService.ValidateRegistrationCheckingCode(Settings.Default.RegistrationValidateCheckingCodeWebServiceUri, user));
        }

        [Fact]
        public void ActivationKeyIsRefusedAndTheUserKeepsNoKey()
        {
            AppUserInfosEntity user = new AppUserInfosEntity { Id = Guid.NewGuid(), Email = "camille@kipicam.example" };

            Assert.Equal(ActivationKeyValidationResult.NOT_VALIDATED, ActivationKeyService.ValidateActivationKey(user, false, "KEY-1234"));
            Assert.True(string.IsNullOrEmpty(user.Ak));
            // A new TransverseLogic on the fixture's data folder reads back what the activation
            // check saved, showing that the user was stored without a key.
            AppUserInfosEntity savedUser = new TransverseLogic(Settings.Default.AppDataFolderName, Settings.Default.DataFolderName).GetUserInfos();
            Assert.Equal(user.Id, savedUser.Id);
            Assert.True(string.IsNullOrEmpty(savedUser.Ak));
        }

        [Fact]
        public void ActivationKeyIsNotValidatedWhenTheServiceIsUnreachableAndNoHashIsStored()
        {
            string serviceUri = Settings.Default.ApplicationActivationCheckingUri;
            // Points the activation check at a free port where nothing listens, so the request
            // cannot connect; the finally block restores the shared setting for later tests.
            Settings.Default["ApplicationActivationCheckingUri"] = string.Format("http://127.0.0.1:{0}/activation/check", TransfertServers.GetFreePort());
            try
            {
                AppUserInfosEntity user = new AppUserInfosEntity();
                Assert.Equal(ActivationKeyValidationResult.NOT_VALIDATED, ActivationKeyService.ValidateActivationKey(user, false, "KEY-1234"));
                Assert.Null(user.Ak);
            }
            finally
            {
                Settings.Default["ApplicationActivationCheckingUri"] = serviceUri;
            }
        }

        [Fact]
        public void DefaultSmtpAccountIsFetched()
        {
            CameraTransfertParameters parameters = DefaultCameraTransfertParametersServiceUtils.GetDefaultCameraTransfertParameters(Settings.Default);

            Assert.StartsWith("kipicam-default-", parameters.SmtpUsername);
            Assert.Equal(parameters.SmtpUsername + "@kipicam.example", parameters.SmtpEmailAddressFrom);
            Assert.Equal(Settings.Default.SmtpDefaultServerName, parameters.SmtpServerName);
        }

        [Fact]
        public void BlackListIsRefreshedAndKeepsTheEntriesOfTheCurrentUserOnly()
        {
            // The fixture's black list blocks the webcam module for BlockedUserId, so loading for
            // that id finds a BLOCKING entry.
            UserBlackListedServiceUtils.LoadBlackListOfCurrentUser(new AppUserInfosEntity { Id = WebServicesStandIn.BlockedUserId });
            Assert.Equal(BlackListType.BLOCKING, UserBlackListedServiceUtils.GetBlackListInfoOfCurrentUserByFunctionality(BlackListFunctionality.WEBCAM_MODULE).Value.Key);

            // Reloading for a new id replaces the earlier result; the served list has no entry for
            // that id, so the lookup returns null.
            UserBlackListedServiceUtils.LoadBlackListOfCurrentUser(new AppUserInfosEntity { Id = Guid.NewGuid() });
            Assert.Null(UserBlackListedServiceUtils.GetBlackListInfoOfCurrentUserByFunctionality(BlackListFunctionality.WEBCAM_MODULE));
        }
    }
}
