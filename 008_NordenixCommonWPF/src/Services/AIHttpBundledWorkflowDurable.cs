/*
 * Runs the cloud AI report as one bundled request and turns the response into a workflow result.
 * Both public entry points call RunAsync. RunAsync builds the request body and passes it to the
 * base class's StartAndPollAsync on the route the entry point chose. It then reports returned
 * warnings as progress, saves the protocol recommendations, writes chart files under the report
 * folder and copies the response fields into the result. Failures inside its try block come back
 * in the DataResult instead of being thrown. GetStimProtocolList is a separate GET that fetches
 * the StimProtocolEntry list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.Common.WPF.Services;

/// <summary>
/// Function App protocol workflow using the bundled endpoint
/// (<c>api/bundle</c>, <c>api/bundle/comparison</c>): a single request
/// returns the AI summaries, graphs and protocol recommendations.
/// </summary>
public class AIHttpBundledWorkflowDurable : AIHttpProtocolWorkflowDurableOrchestratorBase
{
    public AIHttpBundledWorkflowDurable(INFBProtocolService nfbProtocolService, ILicenseService licenseService)
        : base(nfbProtocolService, licenseService)
    {
    }

    /// <inheritdoc />
    public override Task<DataResult<AIHttpProtocolWorkflowResult>> ExecuteSingleAsync(AIHttpProtocolWorkflowRequest request)
    {
        // Single and comparison runs share RunAsync; they differ only in the IsComparison flag in
        // the body and the route segment passed to StartAndPollAsync.
        return RunAsync(request, isComparison: false, generateRoute: "bundle");
    }

    /// <inheritdoc />
    public override Task<DataResult<AIHttpProtocolWorkflowResult>> ExecuteComparisonAsync(AIHttpProtocolWorkflowRequest request)
    {
        return RunAsync(request, isComparison: true, generateRoute: "bundle/comparison");
    }

    /// <summary>
    /// Exceptions raised inside the try, including cancellation, are returned in result.Exception
    /// rather than thrown, and IsSuccessful is set only after every step has completed.
    /// </summary>
    private async Task<DataResult<AIHttpProtocolWorkflowResult>> RunAsync(
        AIHttpProtocolWorkflowRequest request,
        bool isComparison,
        string generateRoute)
    {
        var result = new DataResult<AIHttpProtocolWorkflowResult>();
        // The same token is used for polling and chart building, and it is checked once right
        // after polling returns.
        var cancellationToken = request.CancellationToken;

        try
        {
            using var httpClient = CreateHttpClient();

            ReportProgress("Started Cloud AI Analysis...");

            // MeasureType is sent as the enum member's name through ToString, and IsComparison
            // comes from the entry point, not from the request.
            var bundledRequest = new AIBundledWorkflowRequestBody
            {
                FileURL = request.BlobStorageAbsoluteUri,
                GenerateProtocolsForMatchingProfile = request.GenerateProtocolsForMatchingProfile,
                GenerateProtocolsForOverall = request.GenerateProtocolsForOverall,
                GenerateProtocolForOverallSingleMeasure = request.GenerateProtocolForOverallSingleMeasure,
                MeasureType = request.SelectedMeasureType.ToString(),
                DailySessionFrequency = request.DailySessionFrequency,
                EvaluateProfile = request.EvaluateProfile,
                IncludeAIGeneratedGraphs = request.IncludeAIGeneratedGraphs,
                IsComparison = isComparison,
            };

            // Only Item1 of the returned tuple is used; the 1200 argument is passed through
            // unchanged.
            var bundledResult = (await StartAndPollAsync<AIBundledWorkflowResponseBody>(
                httpClient,
                request.RequestUrl,
                generateRoute,
                GetRequestStringContent(bundledRequest),
                "AI Report",
                cancellationToken,
                1200)).Item1;

            // A cancellation seen here throws OperationCanceledException, which the catch turns
            // into result.Exception before anything is saved.
            cancellationToken.ThrowIfCancellationRequested();

            // A reported success with null Data also counts as failure; when polling gave no
            // exception, a generic one is created so the failed result still carries a cause.
            if (!bundledResult.IsSuccessful || bundledResult.Data == null)
            {
                result.Exception = bundledResult.Exception ?? new Exception("The AI Function App did not return a result.");
                return result;
            }

            var bundled = bundledResult.Data;

            // Warnings returned by the Function App are surfaced through the progress stream.
            if (bundled.Warnings is { Count: > 0 })
            {
                foreach (string warning in bundled.Warnings)
                {
                    ReportProgress("Note: " + warning);
                }
            }

            // Persist the overall protocol recommendations locally for report rendering.
            await SaveProtocols(
                bundled.OverallProtocolRecommendations,
                bundled.OverallSingleMeasureProtocolRecommendations,
                request.SelectedMeasureType,
                bundled.NFAISummaries ?? new List<NFAISummary>(),
                request.ReportFolder,
                request.ReportTimestamp);

            // Charts go into the AIChartsFolderName subfolder of the report folder, and only when
            // the response holds at least one chart.
            if (bundled.AICharts is { Count: > 0 })
            {
                await BuildChartsAsync(
                    bundled.AICharts,
                    Path.Combine(request.ReportFolder, CommonCloudConsts.AIChartsFolderName),
                    cancellationToken);
            }

            // Fields are copied as returned, so NFAISummaries can be null here even though
            // SaveProtocols received an empty list in that case.
            result.Data = new AIHttpProtocolWorkflowResult
            {
                CloudResult = bundled.CloudResult,
                NFAISummaries = bundled.NFAISummaries,
                OverallProtocolRecommendations = bundled.OverallProtocolRecommendations,
                OverallSingleMeasureProtocolRecommendations = bundled.OverallSingleMeasureProtocolRecommendations,
                Impression = bundled.Impression,
                Conclusion = bundled.Conclusion,
                AICharts = bundled.AICharts,
                AnyRequestFailed = bundled.AnyRequestFailed,
                CreditsCharged = bundled.CreditsCharged,
                CreditsCount = bundled.CreditsCount,
            };
            result.IsSuccessful = true;
        }
        catch (Exception exception)
        {
            result.Exception = exception;
        }

        return result;
    }

    /// <inheritdoc />
    public override async Task<DataResult<List<StimProtocolEntry>>> GetStimProtocolList(string apiBaseUrl)
    {
        // The client is created before the try, so an exception from CreateHttpClient propagates
        // to the caller instead of landing in result.Exception.
        using var httpClient = CreateHttpClient();
        // Plain concatenation: a base of 'X/api' gives 'X/api/getstimprotocols', and a trailing
        // slash on the base would produce '//'.
        string url = apiBaseUrl + "/getstimprotocols";
        var result = new DataResult<List<StimProtocolEntry>>();

        try
        {
            HttpResponseMessage addSessionsResponse = await httpClient.GetAsync(url);

            // 401 and 403 are turned into FacilityAuthorizationDeniedException before
            // EnsureSuccessStatusCode runs, so callers can tell a refusal apart from other HTTP
            // failures, which surface as HttpRequestException.
            if (addSessionsResponse.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                throw new FacilityAuthorizationDeniedException(
                    "Your facility is not authorized to use this feature. Please contact NordeNix for assistance.");
            }

            addSessionsResponse.EnsureSuccessStatusCode();

            string resultString = await addSessionsResponse.Content.ReadAsStringAsync();
            // A JSON body of null deserializes to null, which leaves Data null while IsSuccessful
            // is still set to true.
            result.Data = JsonConvert.DeserializeObject<List<StimProtocolEntry>>(resultString);
            result.IsSuccessful = true;
        }
        catch (Exception exception)
        {
            result.Exception = exception;
        }

        return result;
    }
}
