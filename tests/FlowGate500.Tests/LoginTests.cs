/*
 * The login dialog's view model connects over the virtual cable to MeterStandIn and then logs in.
 * ConnectToMeter reports back through the ConnectResponse event, which the test waits on.
 * ExecutedLogin reports through LoginResponse, which the test reads at once. A wrong password
 * leaves UserSession without a meter, and the right one fills the static session. The finally
 * block empties that session again.
 */
using System;
using System.Threading;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.UI.Login.ViewModel;
using Norvatec.FlowGate500.UserInterface.Session;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// The login dialog's view model on a virtual cable to the meter stand-in: connect, then log in
    /// as a user group with its password.
    /// </summary>
    [Collection("AppSettings")]
    public class LoginTests
    {
        [Fact]
        public void LoginDialog_ConnectsAndGrantsTheRightPassword_AndRefusesAWrongOne()
        {
            // The cable and the simulated meter are created first, so AppPort exists before it is
            // chosen as the port.
            using var standIn = new MeterStandIn();
            AppSettingsService.Init();
            var viewModel = new LoginDialogViewModel { SelectedPortName = standIn.AppPort };
            ConnectResponseArgs connected = null;
            // ConnectResponse may be raised after ConnectToMeter returns, so the handler sets this
            // event and the test waits up to 30 s for it.
            var answered = new ManualResetEventSlim();
            viewModel.ConnectResponse += (sender, e) =>
            {
                connected = e;
                answered.Set();
            };
            LoginResponseArgs login = null;
            // login is read right after ExecutedLogin without any wait, so this test needs
            // LoginResponse to be raised before ExecutedLogin returns.
            viewModel.LoginResponse += (sender, e) => login = e;

            viewModel.ConnectToMeter(false);
            Assert.True(answered.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(connected.IsConnectSuccessful);
            // The user groups are filled in by the connect, and Maintenance must be one of them.
            Assert.Contains(Users.Maintenance, viewModel.UserGroups);

            try
            {
                viewModel.SelectedUserGroup = Users.Maintenance;
                viewModel.Password = "1234";
                viewModel.ExecutedLogin(null);
                // "1234" is refused as IncorrectPassword, and no meter is put into the session.
                Assert.False(login.IsAccessGranted);
                Assert.Equal(ConnectionResult.IncorrectPassword, login.ConnectionResult);
                Assert.Null(UserSession.ConnectedMeter);

                // The same group with "2222" is granted, and the session then holds a connected
                // meter and the Maintenance user.
                viewModel.Password = "2222";
                viewModel.ExecutedLogin(null);
                Assert.True(login.IsAccessGranted);
                Assert.NotNull(UserSession.ConnectedMeter);
                Assert.True(UserSession.ConnectedMeter.IsConnected);
                Assert.Equal(Users.Maintenance, UserSession.LoggedInUser);
            }
            finally
            {
                // The session meter is disposed and cleared even when an assert failed, so other
                // tests in the collection start without one.
                UserSession.ConnectedMeter?.Dispose();
                UserSession.ConnectedMeter = null;
                viewModel.RefreshPortNames();
            }
        }
    }
}
