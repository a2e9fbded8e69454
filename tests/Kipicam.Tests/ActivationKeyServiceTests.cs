using System.Net;
using System.Net.Sockets;
using BusinessEntities.TransverseEntities;
using Home.Properties;
using Home.Utils;
using Xunit;

namespace Kipicam.Tests
{
    public class ActivationKeyServiceTests
    {
        [Fact]
        public void KeyIsNotValidatedWhenTheServiceIsUnreachableAndNoHashIsStored()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Settings.Default["ApplicationActivationCheckingUri"] = string.Format("http://127.0.0.1:{0}/activation/check", closedPort);
            AppUserInfosEntity user = new AppUserInfosEntity();

            Assert.Equal(ActivationKeyValidationResult.NOT_VALIDATED, ActivationKeyService.ValidateActivationKey(user, false, "KEY-1234"));
            Assert.Null(user.Ak);
        }
    }
}
