/*
 * Execute gives every derived command one shared entry point: it builds a fresh RevitModelData
 * from the command data, then runs a fixed chain of gates before calling the subclass's
 * HandleCommand. The gates run in this order: log in if the REST token is invalid, validate the
 * shared parameters, then refuse models that need an extensible storage upgrade. Each gate that
 * stops the command still returns Succeeded. Exceptions that reach Execute are shown in dialogs
 * owned by the Revit main window instead of being passed back to Revit.
 */
using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Security.Policy;
using System.Threading;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ReversibleBIMModule.Helpers;
using ReversibleBIMModule.Helpers.ExtensibleStorage;
using WinFormUI = System.Windows.Forms;

using IApplicationCommand = ReversibleBIMModule.Interfaces.IApplicationCommand;
using ReversibleBIMModule.Helpers.Exceptions;
using RbmCommon.Helpers;
using RbmCommon.UI.Dialogs;
using RbmCommon.UI.ViewModels;
using Autodesk.Revit.ApplicationServices;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace ReversibleBIMModule.Commands
{
    abstract class ExternalCommandBase : Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// A derived class sets this in its constructor to bypass the shared parameter check in
        /// Execute.
        /// </summary>
        protected bool skipParameterValidation = false;
        /// <summary>
        /// UpgradeModelCommand sets this so it can run on the models that the upgrade gate in
        /// Execute would otherwise turn away.
        /// </summary>
        protected bool skipExtensibleStorageValidation = false;
        protected RevitModelData RevitModelData { get; private set; }

        public abstract Result HandleCommand(RevitModelData revitModelData, IApplicationCommand applicationCommand);

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            IntPtr revitWindowHandle = commandData.Application.MainWindowHandle;

            RevitModelData = new RevitModelData(commandData, revitWindowHandle);
            Result result = Result.Succeeded;
            try
            {
                if (!RevitModelData.RestClient.IsValidToken)
                {
                    using (LogInDialog logInDialog = new LogInDialog(new LogInDialogViewModel(RevitModelData.RestClient)))
                    {
                        WindowInteropHandler.SetOwnerOfWpfWindow(logInDialog, RevitModelData.RevitWindowHandle);
                        bool? logInDialogResult = logInDialog.ShowDialog();
                        // Only an explicit false from the login dialog ends the command; a true or
                        // null result lets execution continue to the validation steps.
                        if (logInDialogResult == false)
                        {
                            return Result.Succeeded;
                        }
                    }
                }

                // Parameter validation runs before the storage check. When it fails, the command
                // ends with Succeeded and no message is shown from here.
                if (!skipParameterValidation && !SharedParameterHelper.ValidateAllRbimParameters(RevitModelData))
                {
                    return Result.Succeeded;
                }

                if (!skipExtensibleStorageValidation && ExtensibleStorageUpgradeHelper.IsValidForUpgrade(RevitModelData))
                {
                    MessageHelper.ShowInformation(
                        RevitModelData.RevitWindowHandle,
                        "This model requires upgrade!\nPlese go to Help and run \"Upgrade Model\" frist and try again!");
                    return Result.Succeeded;
                }                

                // result is assigned only here, so any exception caught below leaves it at
                // Succeeded.
                result = HandleCommand(RevitModelData, new ApplicationCommand());
            }
            catch (System.Collections.Generic.KeyNotFoundException exc)
            {
                // A missing dictionary key is reported as a link to a deleted element, with the
                // stack trace appended to the message.
                MessageHelper.ShowError(
                        RevitModelData.RevitWindowHandle,
                        "Deleted element detected!\nOne or more elements has invalid connection with element which does not exist in model (element is deleted).\nPlease, run \"10. Refresh model\" tool first and try again!\n" + exc.StackTrace);
            }
            catch (InvalidParameterValueException invalidParameterValueExc)
            {
                MessageHelper.ShowError(RevitModelData.RevitWindowHandle, invalidParameterValueExc.Message);
            }
            catch (Exception exc)
            {
                MessageHelper.ShowFullError(RevitModelData.RevitWindowHandle, "Unexpected error occurred. Please, contact support for help. Error message text is copied to clipboard.\n", exc);
                // The message and stack trace are put on the clipboard after the error dialog call
                // returns.
                System.Windows.Clipboard.SetText(exc.Message + "\n" + exc.StackTrace);
            }
            return result;
        }

        protected void VerifySecurityEvidenceForIsolatedStorage(Assembly assembly)
        {
            var isRightEvidence = true;
            var evidence = Thread.GetDomain().Evidence;
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForDomain())
                {
                }
            }
            catch (IsolatedStorageException)
            {
                isRightEvidence = false;
            }
            if (!isRightEvidence)
            {
                evidence.AddHostEvidence(new Url(assembly.Location));
                evidence.AddHostEvidence(new Zone(System.Security.SecurityZone.MyComputer));
                var domain = Thread.GetDomain();
                domain.GetType().GetField("_SecurityIdentity", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(domain, evidence);
            }
        }
    }
}
