/*
 * Writes error reports to an NLog logger and mails them, along with environment details, optional
 * license details and a saved history of user actions. The static constructor runs on first use of
 * the class and reads CommonAppResourcesController.AppFolder, so InitializeApp must run first or
 * the history file lands in the common folder. The constructor also resolves IVersionService from
 * the Prism container; if that resolve throws, the type fails to initialize and every later use of
 * this class throws. User actions collect in one shared recorder and are written to disk only when
 * a diagnostic mail is sent.
 */
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Controllers;
using Nordenix.Common.Scenarios.Interfaces;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.Services.Models;
using NLog;
using Prism.Ioc;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Nordenix.Common.Scenarios.Helpers
{
    public static class NordenixLogHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static string VersionNumber { get; }

        private static readonly string HistoryFilePath;

        static NordenixLogHelper()
        {
            // Computed once, so later changes to the app folder name do not move the history file.
            HistoryFilePath = Path.Combine(CommonAppResourcesController.AppFolder, "SessionHistory.txt");
            HistoryRecorder = new ProgramSessionHistoryRecorder();
            VersionNumber = ContainerLocator.Current.Resolve<IVersionService>().VersionNumber;
        }

        /// <summary>
        /// Shared by all callers for the whole process; actions added here are attached to every
        /// later diagnostic mail.
        /// </summary>
        private static readonly ProgramSessionHistoryRecorder HistoryRecorder;
        public static void AddUserAction(string str)
        {
            HistoryRecorder.AddUserAction(str);
        }

        /// <summary>
        /// Builds the report text: the message, then user, OS, version, domain and machine lines.
        /// License lines are added only when addLicenseInfo is true and the license service
        /// resolves; a failed resolve is swallowed so reports still go out without license
        /// registration.
        /// </summary>
        private static string _formatLogMessage(string str, bool addLicenseInfo)
        {
            var sb = new StringBuilder();
            sb.AppendLine(str);
            sb.Append("OS User Name: ").AppendLine(Environment.UserName);
            sb.Append("OS: ").AppendLine(Environment.OSVersion.VersionString);
            sb.Append("Version: ").Append(VersionNumber).AppendLine();
            sb.Append("UserDomainName: ").Append(Environment.UserDomainName).AppendLine();
            sb.Append("MachineName: ").Append(Environment.MachineName).AppendLine();
            if (!addLicenseInfo)
            {
                return sb.ToString();
            }
            ILicenseService licenseService = null;
            try
            {
                licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            }
            catch (Exception)
            {
            }
            if (licenseService is null)
            {
                return sb.ToString();
            }
            var licUid = licenseService.CommonLicenseUid;
            sb.Append("License Uid: ").AppendLine(licUid);
            sb.Append("License Name: ").AppendLine(licenseService.FirstName);
            sb.Append("License Last Name: ").AppendLine(licenseService.LastName);
            sb.Append("License Facility: ").AppendLine(licenseService.FacilityName);
            sb.Append("License Expiration Date: ").Append(licenseService.LicenseExpirationDate).AppendLine();
            sb.Append("License E-mail: ").Append(licenseService.Email).AppendLine();
            sb.Append("Facility Code: ").Append(licenseService.FacilityCode).AppendLine();
            sb.Append("License Code: ").Append(licenseService.LicenseCode).AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Logs first and mails second, so a mail failure does not lose the log entry. Any
        /// exception from formatting, logging or mailing is swallowed, so this method never fails
        /// its caller. The exception text and msg are joined with no separator.
        /// </summary>
        public static async Task LogForDiagnosticsAsync(Exception ex, string msg, bool throwInDebugMode = true, List<string>? logFilePaths = null, bool addLicenseInfo = true,
            bool bCopyLogFilesToErrorLog = false)
        {
            try
            {
                string formattedMsg = _formatLogMessage(ex.FlattenException() + msg, addLicenseInfo);

                Logger.Error(ex, formattedMsg);
                await SendMailAsync(formattedMsg, logFilePaths);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mails without writing an NLog entry and without license details or attachments, using
        /// its own subject setting.
        /// </summary>
        public static async Task LogForDiagnosticsAzureFunctionsAsync(Exception ex, string msg, bool throwInDebugMode = true)
        {
            try
            {
                await SendMailAsyncAzureFunctions(_formatLogMessage(ex.FlattenException() + msg, false));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the action history before mailing; when that succeeds, the history file is added
        /// to the attachments. A list passed in by the caller is modified in place by that
        /// addition.
        /// </summary>
        private static async Task<RestResponse> SendMailAsync(string text, List<string>? logFilePaths)
        {
            if (HistoryRecorder.AnyAction)
            {
                if (HistoryRecorder.SaveUserActionHistory(HistoryFilePath))
                {
                    // A list is created only when the caller passed none, so there is somewhere to
                    // put the history file.
                    logFilePaths ??= new List<string>(1);
                    logFilePaths.Add(HistoryFilePath);
                }
            }
            // Domain, sender, recipient and subject come from appSettings in the application
            // config; missing keys give null values.
            var settings = new MailSettings
            {
                Domain = ConfigurationManager.AppSettings["MailgunDomain"],
                From = ConfigurationManager.AppSettings["MailgunFrom"],
                To = ConfigurationManager.AppSettings["MailgunTo"],
                Subject = ConfigurationManager.AppSettings["MailgunSubject"],
                Body = text,
                AttachmentFilePaths = logFilePaths
            };

            return await ContainerLocator.Current.Resolve<IMailService>().SendAsync(settings);
        }
        /// <summary>
        /// Same mail settings as SendMailAsync but with a separate subject key, no attachments and
        /// no history file.
        /// </summary>
        private static async Task<RestResponse> SendMailAsyncAzureFunctions(string text)
        {
            var settings = new MailSettings
            {
                Domain = ConfigurationManager.AppSettings["MailgunDomain"],
                From = ConfigurationManager.AppSettings["MailgunFrom"],
                To = ConfigurationManager.AppSettings["MailgunTo"],
                Subject = ConfigurationManager.AppSettings["MailgunAIFunctionSubject"],
                Body = text
            };

            return await ContainerLocator.Current.Resolve<IMailService>().SendAsync(settings);
        }
    }
}
