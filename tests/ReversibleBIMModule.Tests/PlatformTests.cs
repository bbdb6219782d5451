/*
 * Runs the REST client and the log-in dialog against a local PlatformServer that knows one
 * account, pointing the static RestClientAPI.PlatformUrl at it for the test and back in Dispose.
 * Log-in stores a token in the shared client, and SendModelExport succeeds only while that token
 * is valid on the server it posts to.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RbimPlatform;
using RbmCommon;
using RbmCommon.Rest;
using RbmCommon.UI.ViewModels;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using Xunit;

namespace ReversibleBIMModule.Tests
{
    public class PlatformTests : IDisposable
    {
        /// <summary>
        /// PlatformUrl is static, so it is saved here and restored in Dispose to keep other tests
        /// pointed at their own server.
        /// </summary>
        private readonly string savedUrl = RestClientAPI.PlatformUrl;
        private readonly PlatformServer server = new PlatformServer();
        private readonly RestClientAPI client = new RestClientAPI();

        public PlatformTests()
        {
            // Port 0 lets the OS pick a free port; BaseAddress gives the one chosen.
            server.Start(0, new[] { "alice:secret" });
            RestClientAPI.PlatformUrl = server.BaseAddress;
        }

        public void Dispose()
        {
            RestClientAPI.PlatformUrl = savedUrl;
            client.Dispose();
            server.Stop();
        }

        private LogInDialogViewModel LogIn(string password)
        {
            // Executes LogInCommand as the dialog would; the outcome lands on both the client and
            // the view model.
            var viewModel = new LogInDialogViewModel(client) { UserName = "alice", Password = password };
            viewModel.LogInCommand.Execute(null);
            return viewModel;
        }

        [Fact]
        public void LogInDialogSignsInKnownAccountAndShowsRefusalOfWrongPassword()
        {
            var refused = LogIn("wrong");
            Assert.False(client.IsValidToken);
            // A refused log-in leaves DialogResult unset.
            Assert.Null(refused.DialogResult);
            Assert.Equal("Wrong user name or password.", refused.ErrorMessage);

            var accepted = LogIn("secret");
            Assert.True(client.IsValidToken);
            Assert.True(accepted.DialogResult);
        }

        [Fact]
        public void SendToRbimDeliversExportElementsOnlyWithValidToken()
        {
            // Two walls outside any assembly sequence, so no RP indicators are computed.
            var model = new TestModel();
            var type = model.AddRbimType("Wall", "Concrete", GlobalSettings.RbimLoadBearingParameterGuid);
            var ids = new List<ElementId> { model.AddRbimBox(0, type).Id, model.AddRbimBox(1, type).Id };
            var progress = new ProgressFormData();
            var export = CommonRevitAPIMethods.GetExportElements(model.Data, new ElementExStorage(), new AssemblyExStorage(), ids, ref progress);
            Assert.Equal(2, export.ExportElements.Count);

            // Without a log-in the send fails and reports why.
            Assert.False(client.SendModelExport(export, out string refusal));
            Assert.NotNull(refusal);

            LogIn("secret");
            Assert.True(client.SendModelExport(export, out string error), error);
            string sent = Assert.Single(server.Exports);
            foreach (var id in ids)
                Assert.Contains("{\"elementId\":" + id.IntegerValue + ",", sent);
            Assert.Contains("\"name\":\"Concrete\"", sent);

            // A token the platform does not know is refused there and dropped by the client.
            using (var other = new PlatformServer())
            {
                other.Start(0, new[] { "alice:secret" });
                RestClientAPI.PlatformUrl = other.BaseAddress;
                // The second server issued no token to this client, so it refuses the send and the
                // client drops its token.
                Assert.False(client.SendModelExport(export, out refusal));
                Assert.False(client.IsValidToken);
                Assert.Empty(other.Exports);
            }
        }
    }
}
