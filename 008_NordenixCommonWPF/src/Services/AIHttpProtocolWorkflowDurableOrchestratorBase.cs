/*
 * Runs AI report steps on a remote service built on Azure Durable Functions and turns the results
 * into files on disk. A subclass gets an HttpClient from CreateHttpClient and calls
 * StartAndPollWithRetryAsync. That method sends a fresh request body to the generate route, gets
 * back an instance id, and polls the status route until the orchestration completes, fails or runs
 * out of attempts; when every attempt fails, it logs the instance ids. Server status text and
 * retry notices reach the UI through ProgressEvent. The returned data can then go to
 * SaveProtocols, which writes and validates protocol XML files, and BuildChartsAsync, which writes
 * base64 chart images into one folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using System.Threading;
using System.Threading.Tasks;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.License;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Nordenix.Common.Scenarios.Helpers;


namespace Nordenix.Common.WPF.Services
{
    /// <summary>
    /// Base class for AI processing services that use Azure Durable Functions.
    /// Handles long-running AI operations by starting the orchestration and
    /// polling status until the result is ready, then assembling the report.
    /// </summary>
    public abstract class AIHttpProtocolWorkflowDurableOrchestratorBase : IAIHttpWorkflow
    {
        /// <summary>
        /// Raised with plain progress or warning text from ReportProgress; subscribers receive the
        /// message string as the event argument.
        /// </summary>
        public event EventHandler<string> ProgressEvent;

        /// <summary>
        /// Used only by TryCreateAndValidateProtocolAsync to reload a written protocol file and
        /// check it.
        /// </summary>
        protected readonly INFBProtocolService NFBProtocolService;
        /// <summary>
        /// Read in CreateHttpClient for the facility code that is sent as a request header.
        /// </summary>
        protected readonly ILicenseService LicenseService;

        public AIHttpProtocolWorkflowDurableOrchestratorBase(INFBProtocolService nfbProtocolService, ILicenseService licenseService)
        {
            NFBProtocolService = nfbProtocolService;
            LicenseService = licenseService;
        }

        public abstract Task<Zalbezo.Common.DataTypes.Results.DataResult<AIHttpProtocolWorkflowResult>> ExecuteSingleAsync(AIHttpProtocolWorkflowRequest request);
        public abstract Task<Zalbezo.Common.DataTypes.Results.DataResult<AIHttpProtocolWorkflowResult>> ExecuteComparisonAsync(AIHttpProtocolWorkflowRequest request);
        public abstract Task<Zalbezo.Common.DataTypes.Results.DataResult<List<StimProtocolEntry>>> GetStimProtocolList(string apiBaseUrl);

        /// <summary>
        /// Does nothing when no handler is attached, so progress calls are safe before any UI
        /// subscribes.
        /// </summary>
        protected void ReportProgress(string message) => ProgressEvent?.Invoke(this, message);

        /// <summary>
        /// Reports a partial-report warning for the named step and always returns true, so the
        /// result can be stored directly in a failure flag.
        /// </summary>
        protected bool MarkStepFailed(string stepName)
        {
            ReportProgress($"Warning: {stepName} could not be completed. The report may be partial.");
            return true;
        }

        /// <summary>
        /// The 20-minute timeout applies to each single request on this client, such as one status
        /// poll, and not to the whole polling loop. The facility header is added only when the code
        /// is not null, empty or whitespace.
        /// </summary>
        protected HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(20) };
            if (!string.IsNullOrWhiteSpace(LicenseService.FacilityCode))
            {
                httpClient.DefaultRequestHeaders.Add("X-Facility-Code", LicenseService.FacilityCode);
            }
            return httpClient;
        }

        /// <summary>
        /// Serializes any object with Json.NET and labels the body as UTF-8 application/json, which
        /// is the format the start endpoint receives.
        /// </summary>
        protected static StringContent GetRequestStringContent(object requestObject) =>
            new StringContent(JsonConvert.SerializeObject(requestObject), Encoding.UTF8, "application/json");

        /// <summary>
        /// Writes each recommended protocol XML to its own .prt file in reportFolder. A file name
        /// is recorded on the recommendation only when the file loads and validates. Results or
        /// summaries without XML are skipped.
        /// </summary>
        protected async Task SaveProtocols(ProtocolRecommendationsResult overallProtocolRecommendationsResult, ProtocolRecommendationsResult overallSingleMeasureProtocolRecommendationsResult, Nordenix.CoreUtils.Neurofeedback.Protocol.MeasureType measureType, List<NFAISummary> summaries, string reportFolder, DateTime reportTimestamp)
        {
            // The format uses dashes and underscores instead of slashes and colons, so the suffix
            // is valid in a file name. All files from one call share the same suffix.
            var timestampSuffix = reportTimestamp.ToString("yyyy-MM-dd_HH-mm-ss");

            if (!string.IsNullOrEmpty(overallProtocolRecommendationsResult?.NFBRecommendation?.RecommendedProtocolXml))
            {
                var fileName = $"Overall_{timestampSuffix}.prt";
                var filePath = Path.Combine(reportFolder, fileName);
                if (await TryCreateAndValidateProtocolAsync(filePath, overallProtocolRecommendationsResult.NFBRecommendation.RecommendedProtocolXml))
                {
                    overallProtocolRecommendationsResult.NFBRecommendation.RecommendedProtocolFileName = fileName;
                }
            }

            if (!string.IsNullOrEmpty(overallSingleMeasureProtocolRecommendationsResult?.NFBRecommendation?.RecommendedProtocolXml))
            {
                var fileName = $"{measureType}_{timestampSuffix}.prt";
                var filePath = Path.Combine(reportFolder, fileName);
                if (await TryCreateAndValidateProtocolAsync(filePath, overallSingleMeasureProtocolRecommendationsResult.NFBRecommendation.RecommendedProtocolXml))
                {
                    overallSingleMeasureProtocolRecommendationsResult.NFBRecommendation.RecommendedProtocolFileName = fileName;
                }
            }

            // Summaries with the same assistant type map to the same file name, so the later one
            // overwrites the earlier file.
            foreach (var summary in summaries)
            {
                if (!string.IsNullOrEmpty(summary.NFBRecommendation?.RecommendedProtocolXml))
                {
                    var fileName = $"{summary.NFProfileAssistantType}_{timestampSuffix}.prt";
                    var filePath = Path.GetFullPath(Path.Combine(reportFolder, fileName));
                    if (await TryCreateAndValidateProtocolAsync(filePath, summary.NFBRecommendation.RecommendedProtocolXml))
                    {
                        summary.NFBRecommendation.RecommendedProtocolFileName = fileName;
                    }
                }
            }
        }

        /// <summary>
        /// The file stays on disk even when it fails to load or validate; only the caller's
        /// recorded file name depends on the returned flag. Exceptions from the write itself are
        /// not caught and propagate to the caller.
        /// </summary>
        protected async Task<bool> TryCreateAndValidateProtocolAsync(string filePath, string xml)
        {
            // The XML is written after ProtocolXmlSanitizer.Clean, so the protocol service loads
            // the cleaned text rather than the raw server output.
            await File.WriteAllTextAsync(filePath, ProtocolXmlSanitizer.Clean (xml), CancellationToken.None);
            var dataResult = NFBProtocolService.Load(filePath);
            if (!dataResult.IsSuccessful)
                return false;
            if (dataResult.Data.Validate().IsSuccessful)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Copies both recommendations from the first source summary whose assistant type matches
        /// each target item. Target items with no match keep their current values, and source items
        /// with no matching target are ignored.
        /// </summary>
        protected void MergeProfileProtocols(List<NFAISummary> target, List<NFAISummary> source)
        {
            foreach (var item in target)
            {
                var refNFSummary = source.FirstOrDefault(nf => nf.NFProfileAssistantType == item.NFProfileAssistantType);
                if (refNFSummary != null)
                {
                    item.NFBRecommendation = refNFSummary.NFBRecommendation;
                    item.StimRecommendation = refNFSummary.StimRecommendation;
                }
            }
        }

        /// <summary>
        /// Starts the orchestration on the starter endpoint and returns the InstanceId.
        /// </summary>
        protected async Task<string?> StartOrchestrationAsync(
            HttpClient httpClient, string startUrl, HttpContent content, CancellationToken cancellationToken)
        {
            // The request body is sent exactly once here, which is why the retry method asks its
            // factory for new content on every attempt.
            var startResponse = await httpClient.PostAsync(startUrl, content, cancellationToken);

            // 401 and 403 are turned into a dedicated exception, which StartAndPollAsync rethrows
            // instead of wrapping. A denied facility therefore leaves the retry loop at once
            // instead of being tried again.
            if (startResponse.StatusCode == HttpStatusCode.Unauthorized
                || startResponse.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new FacilityAuthorizationDeniedException(
                    "Your facility is not authorized to use this feature. Please contact NordeNix for assistance.");
            }

            // Any other non-success status throws HttpRequestException, which the caller reports
            // as a start failure.
            startResponse.EnsureSuccessStatusCode();

            var startResult = JsonConvert.DeserializeObject<OrchestrationStartResponse>(
                await startResponse.Content.ReadAsStringAsync());
            // A null body, a body that does not parse to the response type, or an empty id all end
            // here. The value returned below is therefore never null or empty.
            if (string.IsNullOrEmpty(startResult?.InstanceId))
            {
                throw new InvalidOperationException(
                    $"Starter endpoint '{startUrl}' did not return a valid InstanceId.");
            }

            return startResult.InstanceId;
        }

        /// <summary>
        /// Polls the orchestration status endpoint until the orchestration finishes. The status endpoint
        /// is <c>{requestUrl}/status/{instanceId}</c>, and the output is deserialized into
        /// <typeparamref name="TResponse"/>.
        /// </summary>
        protected async Task<Zalbezo.Common.DataTypes.Results.DataResult<TResponse>> PollUntilCompleteAsync<TResponse>(
            HttpClient httpClient, string requestUrl, string instanceId, string operationName,
            CancellationToken cancellationToken,
            int pollIntervalMs = 4000, int maxPollAttempts = 450)
        {
            // Every exit path goes through this one result object. It carries either the data with
            // IsSuccessful set, or an Exception describing the failure.
            var dataResult = new Zalbezo.Common.DataTypes.Results.DataResult<TResponse>();
            // Threaded through each poll so the same custom status message is raised once and not
            // on every 4-second poll.
            string? lastReportedMessage = null;
            try
            {
                // With the defaults, 450 attempts at 4000 ms add up to 1,800,000 ms, or 30 minutes
                // of waiting, plus the time each status request takes.
                for (int attempt = 1; attempt <= maxPollAttempts; attempt++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The delay comes before the request, so the first status check happens one
                    // full interval after the start call.
                    await Task.Delay(pollIntervalMs, cancellationToken);

                    var statusResponse = await httpClient.GetAsync(
                        $"{requestUrl}/status/{instanceId}", cancellationToken);

                    // One failed status request ends polling at once; there is no retry inside
                    // this loop.
                    if (!statusResponse.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException(
                            $"{operationName} failed while checking progress. Please try again later.");
                    }

                    var status = JsonConvert.DeserializeObject<OrchestrationStatusResponse>(
                        await statusResponse.Content.ReadAsStringAsync());

                    lastReportedMessage = ReportCustomStatusProgress(status?.CustomStatus, lastReportedMessage);

                    // Any other runtime status, or a null status, falls through the switch and the
                    // loop polls again.
                    switch (status?.RuntimeStatus)
                    {
                        case "Completed":
                            if (string.IsNullOrEmpty(status.OutputJson))
                            {
                                throw new InvalidOperationException(
                                    $"{operationName} completed but returned no data. Please try again.");
                            }

                            // OutputJson is parsed a second time here, as TResponse.
                            dataResult.Data = JsonConvert.DeserializeObject<TResponse>(status.OutputJson);
                            dataResult.IsSuccessful = true;
                            return dataResult;

                        case "Failed":
                        case "Terminated":
                            // Failed and Terminated share one message; the server's failure
                            // details are used when present, otherwise a generic retry hint.
                            var failureDetails = status.FailureDetails;
                            throw new Exception(
                                $"{operationName} failed on the server: {status.RuntimeStatus}. " +
                                $"{(!string.IsNullOrEmpty(failureDetails) ? failureDetails : "Please try again later.")}");
                    }
                }

                // Reached only after every attempt saw a non-final status; it is caught below and
                // becomes the result's Exception.
                throw new TimeoutException($"{operationName} took too long to complete. Please try again later.");
            }
            catch (OperationCanceledException)
            {
                // Any cancellation, from the token or from a cancelled request, is reported with
                // the same user-cancelled message.
                dataResult.Exception = new Exception($"{operationName} was cancelled by the user.");
            }
            catch (Exception ex)
            {
                dataResult.Exception = ex;
            }

            return dataResult;
        }

        /// <summary>
        /// Parses the orchestration custom status payload (the <see cref="BundledProgressStatus"/> JSON)
        /// and forwards its message to the UI. Does nothing while the message is unchanged, so repeated
        /// polls do not report the same message twice.
        /// </summary>
        private string? ReportCustomStatusProgress(string? customStatusJson, string? lastReportedMessage)
        {
            // Returning the previous value unchanged keeps the duplicate check working across
            // polls that carry no custom status.
            if (string.IsNullOrWhiteSpace(customStatusJson)) return lastReportedMessage;

            try
            {
                var bundled = JsonConvert.DeserializeObject<BundledProgressStatus>(customStatusJson);
                // Example: polls that carry "Scoring", "Scoring", then "Writing" raise two events,
                // one for "Scoring" and one for "Writing".
                if (bundled is null || string.IsNullOrWhiteSpace(bundled.Message) || bundled.Message == lastReportedMessage)
                    return lastReportedMessage;

                ReportProgress(bundled.Message);
                return bundled.Message;
            }
            catch
            {
                // Malformed custom status is ignored rather than failing an otherwise healthy poll.
                return lastReportedMessage;
            }
        }

        /// <summary>
        /// Starts an orchestration and polls it to completion in one step
        /// </summary>
        /// <typeparam name="TResponse">The output payload returned by the orchestration.</typeparam>
        /// <param name="httpClient">Shared HTTP client carrying the facility header.</param>
        /// <param name="requestUrl">Base URL of the AI service.</param>
        /// <param name="generateRoute">Route appended after the <c>/generate/</c> part.</param>
        /// <param name="content">Orchestration input serialized to JSON.</param>
        /// <param name="operationName">User-friendly name used in error and progress messages.</param>
        /// <param name="cancellationToken">Propagated to the start call and poll loop for cooperative cancellation.</param>
        /// <param name="maxPollAttempts">Maximum number of status polls before timing out. Defaults to 450</param>
        /// <returns>
        /// A tuple of the orchestration result (with <see cref="Zalbezo.Common.DataTypes.Results.DataResult{T}.IsSuccessful"/> set on
        /// success, or <see cref="Zalbezo.Common.DataTypes.Results.Result.Exception"/> populated on failure) and the Durable
        /// Functions <c>InstanceId</c> assigned to this attempt (<c>null</c> if the orchestration never started).
        /// </returns>
        protected async Task<(Zalbezo.Common.DataTypes.Results.DataResult<TResponse> DataResult, string? InstanceId)> StartAndPollAsync<TResponse>(
            HttpClient httpClient, string requestUrl, string generateRoute, HttpContent content,
            string operationName, CancellationToken cancellationToken, int maxPollAttempts = 450) where TResponse : new()
        {
            // Not wrapped in a using block: the caller owns and disposes the HttpContent it passed in.
            var startUrl = $"{requestUrl}/generate/{generateRoute}";
            // Stays null only on the early-return paths below; past the try block it holds the id
            // returned by the start call.
            string? instanceId;
            try
            {
                instanceId = await StartOrchestrationAsync(httpClient, startUrl, content, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                var cancelledResult = new Zalbezo.Common.DataTypes.Results.DataResult<TResponse>
                {
                    Exception = new Exception($"{operationName} was cancelled by the user.")
                };
                return (cancelledResult, null);
            }
            catch (FacilityAuthorizationDeniedException)
            {
                // Rethrown so that it is not caught by the general handler below and turned into a
                // retryable failure.
                throw;
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception, while the outer message stays
                // user-friendly.
                var failedResult = new Zalbezo.Common.DataTypes.Results.DataResult<TResponse>
                {
                    Exception = new Exception($"{operationName} could not be started. Please try again later.", ex)
                };
                return (failedResult, null);
            }

            ReportProgress($"{operationName} started. Waiting for results...");

            // The poll interval is fixed at 4000 ms here; only the attempt count can be changed by
            // callers.
            var dataResult = await PollUntilCompleteAsync<TResponse>(
                httpClient, requestUrl, instanceId, operationName, cancellationToken, 4000, maxPollAttempts);

            return (dataResult, instanceId);
        }

        /// <summary>
        /// Runs StartAndPollAsync up to <paramref name="maxAttempts"/> times (3 by default), retrying if
        /// the Azure Function returns null or fails. Between failed attempts it waits for a 3 second 
        /// delay and reports progress through <see cref="ProgressEvent"/>. Returns the first successful
        /// result, or the last failed result after all attempts are exhausted.
        /// <paramref name="contentFactory"/> creates a FRESH StringContent on every attempt because an HttpContent
        /// instance can only be sent once. When all attempts fail, the orchestration instances started along
        /// the way are logged for diagnostics.
        /// </summary>
        protected async Task<Zalbezo.Common.DataTypes.Results.DataResult<TResponse>> StartAndPollWithRetryAsync<TResponse>(
            HttpClient httpClient,
            string requestUrl,
            string generateRoute,
            Func<HttpContent> contentFactory,
            string operationName,
            CancellationToken cancellationToken,
            int maxAttempts = 3) where TResponse : new()
        {
            // Replaced by each attempt's result, so after the loop it holds the last failure.
            var dataResult = new Zalbezo.Common.DataTypes.Results.DataResult<TResponse>();
            var attemptedInstanceIds = new List<string>();

            for (var attempt = 1; attempt <= maxAttempts; attempt++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                string? instanceId;
                // Each content instance is disposed right after its attempt, and a new one is
                // built for the next attempt.
                using (var content = contentFactory())
                {
                    (dataResult, instanceId) = await StartAndPollAsync<TResponse>(
                        httpClient, requestUrl, generateRoute, content, operationName, cancellationToken);
                }

                if (!string.IsNullOrEmpty(instanceId))
                    attemptedInstanceIds.Add(instanceId);

                // A result counts as success only when it is flagged successful and its data is
                // not null, so a completed orchestration whose output parses to null is retried.
                if (dataResult.IsSuccessful && dataResult.Data is not null)
                    return dataResult;

                // Polling converts cancellation into a failed result. This check turns it back
                // into an OperationCanceledException for the caller, so there is no retry and no
                // failure log.
                cancellationToken.ThrowIfCancellationRequested();
                
                // The 3-second wait happens only between attempts, never after the last one.
                if (attempt < maxAttempts)
                {
                    ReportProgress($"{operationName} failed (attempt {attempt}/{maxAttempts}). Retrying...");
                    await Task.Delay(TimeSpan.FromSeconds(3), cancellationToken);
                }
            }

            
            // Reached only when no attempt succeeded. If maxAttempts is 0, the loop never runs and
            // the empty initial result is logged and returned.
            await _reportFailedOperationAsync( operationName, requestUrl, attemptedInstanceIds, dataResult.Exception);

            return dataResult;
        }


        /// <summary>
        /// Builds one diagnostic log entry from the collected instance ids. When no exception was
        /// captured, a placeholder exception carrying the operation name is logged instead.
        /// </summary>
        static Task _reportFailedOperationAsync( string operationName,string RequestUrl, List<string> InstanceIds, Exception Exception)
        {
            // Example: ids "a1" and "b2" give "a1, b2" and "2 attempt(s)". The count reflects
            // started orchestrations only, and Math.Max reports at least 1 when none started.
            var instanceIds = InstanceIds.Count > 0
               ? string.Join(", ", InstanceIds)
               : "n/a (orchestration never started)";

            return NordenixLogHelper.LogForDiagnosticsAzureFunctionsAsync(
                Exception ?? new Exception($"{operationName} failed with no exception detail."),
                $"AI operation '{operationName}' failed after {Math.Max(InstanceIds.Count, 1)} attempt(s). " +
                $"RequestUrl: {RequestUrl}. " +
                $"Durable Function InstanceId(s): {instanceIds}. " +
                $"Search these instance id(s) in Application Insights (Transaction Search / traces) to find the root cause.");
        }

        /// <summary>
        /// Writes each base64 chart image into chartsFolder. The result is successful only when
        /// every image is written; an empty list still creates the folder and succeeds.
        /// </summary>
        protected async Task<Zalbezo.Common.DataTypes.Results.Result> BuildChartsAsync(List<AIChartImageDto> chartImages, string chartsFolder, CancellationToken cancellationToken)
        {
            Zalbezo.Common.DataTypes.Results.Result result = new Zalbezo.Common.DataTypes.Results.Result();
            try
            {
                Directory.CreateDirectory(chartsFolder);
                var chartsRoot = Path.GetFullPath(chartsFolder);
                // The trailing separator keeps a sibling path such as "charts2" from passing the
                // prefix check against "charts".
                var chartsRootWithSeparator = chartsRoot.EndsWith(Path.DirectorySeparatorChar)
                    ? chartsRoot
                    : chartsRoot + Path.DirectorySeparatorChar;
                foreach (var chart in chartImages)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Resolving the full path first means a name such as "../x.png" is judged by
                    // where it really lands, and is rejected below when it falls outside the
                    // folder.
                    var chartPath = Path.GetFullPath(Path.Combine(chartsRoot, chart.Filename));
                    if (!chartPath.StartsWith(chartsRootWithSeparator, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException($"Chart file name '{chart.Filename}' is not valid.");
                    }
                    // Invalid base64 throws FormatException, which the catch below records. The
                    // loop stops at the first failure, and files already written stay on disk.
                    var bytes = Convert.FromBase64String(chart.Base64Image);
                    await File.WriteAllBytesAsync(chartPath, bytes, cancellationToken);
                }
                result.IsSuccessful = true;
            }
            catch (Exception ex) { result.Exception = ex; }
   

            return result;
        }

        /// <summary>
        /// A single GET on the generate route with no orchestration or polling. It returns the raw
        /// response body as text, and all failures are returned as a result instead of thrown.
        /// </summary>
        protected async Task<Zalbezo.Common.DataTypes.Results.DataResult<string>> GetAsync(HttpClient httpClient, string requestUrl, string generateRoute, string operationName, CancellationToken cancellationToken)
        {
            try
            {
                var url = $"{requestUrl}/generate/{generateRoute}";
                var response = await httpClient.GetAsync(url, cancellationToken);
                // On a non-success status the body is not read; only the status code goes into the
                // error message.
                if (!response.IsSuccessStatusCode)
                {
                    return new Zalbezo.Common.DataTypes.Results.DataResult<string>
                    {
                        Exception = new Exception($"{operationName} failed. Status: {response.StatusCode}")

                    };
                }
                var json = await response.Content.ReadAsStringAsync(cancellationToken);
                // IsSuccessful is set here, as on the other success paths in this class.
                return new Zalbezo.Common.DataTypes.Results.DataResult<string>
                {
                    Data = json,
                    IsSuccessful = true
                };
            }
            catch (OperationCanceledException)
            {
                // Cancellation is mapped to the same user-cancelled message used by the polling
                // methods.
                return new Zalbezo.Common.DataTypes.Results.DataResult<string>
                {
                    Exception = new Exception($"{operationName} was cancelled by the user.")
                };
            }
            catch (Exception ex)
            {
                return new Zalbezo.Common.DataTypes.Results.DataResult<string>
                {
                    Exception = new Exception($"{operationName} could not be completed. Please try again later.", ex)
                };
            }
        }
    }
}
