/*
 * Runs an AI report workflow against a remote HTTP service for one recording (ExecuteSingleAsync)
 * or a comparison (ExecuteComparisonAsync), and fetches the list of stimulation protocols. Each
 * step goes through the base class's StartAndPollWithRetryAsync on one shared HttpClient, and the
 * steps run strictly one after another because later requests carry the NFAISummary list gathered
 * by earlier ones. A failed step does not stop the workflow; MarkStepFailed sets anyRequestFailed,
 * which is returned in the result. Protocols are saved to the report folder before any chart
 * generation, and every exception, including cancellation, is stored in the returned DataResult
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Helpers;
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Newtonsoft.Json;


namespace Nordenix.Common.WPF.Services;

/// <summary>
/// HTTP-based AI workflow service for per-profile reports.
/// Each step is started as an orchestration and polled until it completes or fails.
/// </summary>
public class AIHttpPerProfileProtocolWorkflowDurable(
    INFBProtocolService nfbProtocolService,
    ILicenseService licenseService)
    : AIHttpProtocolWorkflowDurableOrchestratorBase(nfbProtocolService, licenseService)
{
    /// <summary>
    /// Runs the single-recording workflow in a fixed order: optional overall protocols, optional
    /// single-measure protocol, cloud summary, one summary per selected assistant type, impression
    /// and conclusion from those summaries, optional per-profile protocols merged into the
    /// summaries, saving, then optional charts. The order matters because impression, profile
    /// protocols and chart specifications all consume the nfAISummaries list filled in the per-type
    /// loop.
    /// </summary>
    public override async Task<DataResult<AIHttpProtocolWorkflowResult>> ExecuteSingleAsync(AIHttpProtocolWorkflowRequest request)
    {
        // Request values are copied into locals once so that the many request-body lambdas below
        // capture these values.
        var blobStorageAbsoluteUri = request.BlobStorageAbsoluteUri;
        var requestUrl = request.RequestUrl;
        var generateProtocolsForMatchingProfile = request.GenerateProtocolsForMatchingProfile;
        var generateProtocolsForOverall = request.GenerateProtocolsForOverall;
        var generateProtocolForOverallSingleMeasure = request.GenerateProtocolForOverallSingleMeasure;
        var selectedMeasureType = request.SelectedMeasureType;
        var dailySessionFrequency = request.DailySessionFrequency;
        var evaluateProfile = request.EvaluateProfile;
        var reportFolder = request.ReportFolder;
        var cancellationToken = request.CancellationToken;

        // IsSuccessful is only set at the end of the try block, so any exception leaves the result
        // unsuccessful, possibly with Data already assigned.
        var result = new DataResult<AIHttpProtocolWorkflowResult>();
        // Collects soft failures: a failed step adds no data but lets the remaining steps run, and
        // the caller reads this value through AnyRequestFailed.
        var anyRequestFailed = false;

        try
        {
            // One client serves every step and is disposed when the try block exits, on success or
            // on exception.
            using var httpClient = CreateHttpClient();

            // 1) Overall protocol recommendations
            AIOverallProtocolsResponseBody overallData = null;
            if (generateProtocolsForOverall)
            {
                ReportProgress("Requesting overall protocol recommendations...");
                // The body is passed as a factory rather than a built StringContent, so
                // StartAndPollWithRetryAsync decides when and how often the content is created.
                var overallCreateResult = await StartAndPollWithRetryAsync<AIOverallProtocolsResponseBody>(
                    httpClient,
                    requestUrl,
                    "protocols/overall",
                    () => GetRequestStringContent(new AIOverallProtocolsRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        DailySessionFrequency = dailySessionFrequency,
                    }),
                    "Overall Protocols",
                    cancellationToken);
                // Checked after every step so a cancellation turns into an
                // OperationCanceledException, which the catch below stores in result.Exception.
                cancellationToken.ThrowIfCancellationRequested();
                
                // A successful call with no data counts as a failure; overallData then stays null
                // and SaveProtocols and the result receive null recommendations.
                if (overallCreateResult.IsSuccessful && overallCreateResult.Data != null)
                    overallData = overallCreateResult.Data;
                else
                    anyRequestFailed = MarkStepFailed("Overall protocol recommendations");
            }
            
            // 2) Optional single-measure overall protocol (D/T/A), separate from GenerateProtocolsForOverall
            AIOverallProtocolsResponseBody overallSingleMeasureData = null;
            // Independent of the overall flag: either, both or neither protocol request can run,
            // and each fills its own variable.
            if (generateProtocolForOverallSingleMeasure)
            {
                ReportProgress("Requesting overall single-measure neurofeedback protocol recommendation...");
                var singleMeasureOverallCreateResult = await StartAndPollWithRetryAsync<AIOverallProtocolsResponseBody>(
                    httpClient,
                    requestUrl,
                    "protocols/overallsinglemeasure",
                    () => GetRequestStringContent(new AIOverallSingleMeasureProtocolsRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        DailySessionFrequency = dailySessionFrequency,
                        MeasureType = selectedMeasureType
                    }),
                    "Overall Single Measure",
                    cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                
                if (singleMeasureOverallCreateResult.IsSuccessful && singleMeasureOverallCreateResult.Data != null)
                    overallSingleMeasureData = singleMeasureOverallCreateResult.Data;
                else
                    anyRequestFailed = MarkStepFailed("Overall single-measure protocol recommendation");
            }

            // 3) Summary
            ReportProgress("Requesting summary from AI service...");
            // The summary step runs whatever the flags, and its Result becomes CloudResult in the
            // returned data.
            var summaryCreateResult = await StartAndPollWithRetryAsync<AISummaryResponseBody>(
                httpClient,
                requestUrl,
                "summary",
                () => GetRequestStringContent(new AISummaryRequestBody { FileURL = blobStorageAbsoluteUri }),
                "Summary",
                cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            
            // Left null when the summary fails, so CloudResult in the result is null rather than
            // empty.
            CloudProfilerResult cloudResult = null;
            if (summaryCreateResult.IsSuccessful && summaryCreateResult.Data != null)
                cloudResult = summaryCreateResult.Data.Result;
            else
                anyRequestFailed = MarkStepFailed("AI Summary");
            
            // 4) Run orchestrator for each profile process for the selected AI profile types
            var nfAISummaries = new List<NFAISummary>();
            var selectedAssistantTypes = ProfileProcessFactory.GetSelectedAssistantTypes(evaluateProfile);
            // One request per assistant type instead of one request for all, so a failing type
            // only loses its own summaries; for three types, two may succeed and the third is
            // marked failed.
            foreach (var assistantType in selectedAssistantTypes)
            {
                ReportProgress($"Requesting AI summary for {assistantType}...");
                var summaryProfileResult = await StartAndPollWithRetryAsync<AIProfileSummaryResponseBody>(
                    httpClient,
                    requestUrl,
                    "summary/profile",
                    () => GetRequestStringContent(new AIProfileSummaryRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        ProfileProcessesDto = new List<ProfileProcessRequestDto>
                        {
                            new() { NFProfileAssistantType = assistantType, DailySessionFrequency = dailySessionFrequency }
                        }
                    }),
                    $"AI Summary ({assistantType})",
                    cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                
                // A success with a null NFAISummaries list counts as failed as well, so AddRange
                // never receives null.
                if (summaryProfileResult.IsSuccessful && summaryProfileResult.Data?.NFAISummaries != null)
                    nfAISummaries.AddRange(summaryProfileResult.Data.NFAISummaries);
                else
                    anyRequestFailed = MarkStepFailed($"AI Summary ({assistantType})");
            }
            
            // 5) Impression and conclusion
            ReportProgress("Requesting Conclusion and Impressions from AI service...");
            // Sends whatever summaries were collected; if every per-type request failed, the list
            // is empty and the impression is still requested.
            var impressionCreateResult = await StartAndPollWithRetryAsync<AIImpressionResponseBody>(
                httpClient,
                requestUrl,
                "impression",
                () => GetRequestStringContent(new AIImpressionRequestBody
                {
                    FileURL = blobStorageAbsoluteUri,
                    Summaries = nfAISummaries,
                }),
                "Conclusion and Impression",
                cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
                
            // Empty strings rather than null are returned when the impression step fails.
            var impressionHtml = string.Empty;
            var conclusionHtml = string.Empty;
            if (impressionCreateResult.IsSuccessful && impressionCreateResult.Data != null)
            {
                impressionHtml = impressionCreateResult.Data.ImpressionHtml;
                conclusionHtml = impressionCreateResult.Data.ConclusionHtml;
            }
            else
            {
                anyRequestFailed = MarkStepFailed("AI Conclusion and Impression");
            }
            
            // If the user checked GenerateProtocolsForMatchingProfile, run the protocol check for each profile process
            if (generateProtocolsForMatchingProfile)
            {
                // Walks the summaries gathered above, so a profile whose summary request failed
                // gets no protocol request at all.
                foreach (var summary in nfAISummaries)
                {
                    ReportProgress($"Requesting protocol recommendations for {summary.NFProfileAssistantType}...");
                    
                    // Each summary is wrapped in a one-item list so the request describes exactly
                    // one profile process with the shared daily session frequency.
                    var profileProcess = AIProfilingReportHelper.GetProfileProcesses(new List<NFAISummary> { summary }, dailySessionFrequency);
                    
                    var protocolProfileResult = await StartAndPollWithRetryAsync<AIProfileProtocolsResponseBody>(
                        httpClient,
                        requestUrl,
                        "protocols/profile",
                        () => GetRequestStringContent(new AIProfileProtocolsRequestBody
                        {
                            FileURL = blobStorageAbsoluteUri,
                            ProfileProcessesDto = profileProcess
                        }),
                        $"Profile Protocols ({summary.NFProfileAssistantType})",
                        cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    
                    // Only Data is null-checked here, unlike the summary step; the returned
                    // NFAISummaries are merged into the existing list rather than appended.
                    if (protocolProfileResult.IsSuccessful && protocolProfileResult.Data != null)
                        MergeProfileProtocols(nfAISummaries, protocolProfileResult.Data.NFAISummaries);
                    else
                        anyRequestFailed = MarkStepFailed($"Protocol recommendation for {summary.NFProfileAssistantType}");
                }
            }
            
            // Save the generated protocols
            await SaveProtocols(overallData?.ProtocolRecommendationsResult,
                overallSingleMeasureData?.ProtocolRecommendationsResult, selectedMeasureType, nfAISummaries, reportFolder, request.ReportTimestamp);


            // Built after the protocols have been saved and before charts run, so chart failures
            // cannot change AnyRequestFailed.
            result.Data = new AIHttpProtocolWorkflowResult
            {
                Impression = impressionHtml,
                Conclusion = conclusionHtml,
                CloudResult = cloudResult,
                NFAISummaries = nfAISummaries,
                OverallProtocolRecommendations = overallData?.ProtocolRecommendationsResult,
                OverallSingleMeasureProtocolRecommendations = overallSingleMeasureData?.ProtocolRecommendationsResult,
                AnyRequestFailed = anyRequestFailed,
            };

            // 6) AI chart specifications and image generation (when user checked "Include AI Generated Charts")
            if (request.IncludeAIGeneratedGraphs)
            {
                // Step 1: Get chart specification blueprints from AI, passing the NFAI summaries.
                ReportProgress("Requesting chart specifications from AI service...");
                // Chart specifications are built from the summaries after protocol merging; unlike
                // earlier steps, no cancellation check follows the chart requests.
                var chartSpecResult = await StartAndPollWithRetryAsync<AIChartSpecificationResponseBody>(
                    httpClient,
                    requestUrl,
                    "chartspecs",
                    () => GetRequestStringContent(new AIChartSpecificationRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        Profiles = nfAISummaries
                    }),
                    "Chart Specification",
                    cancellationToken);
                
                List<AIChartImageDto> chartImages = null;
                // Image generation needs the specifications, so a failed or empty specification
                // response skips it and leaves chartImages null.
                var chartsFailed = !chartSpecResult.IsSuccessful || chartSpecResult.Data == null;
                if (!chartsFailed)
                {
                    // Step 2: Call the image generation endpoint.
                    ReportProgress("Generating chart images...");
                    var chartImagesCreateResult = await StartAndPollWithRetryAsync<AIChartGenerationResponseBody>(
                        httpClient,
                        requestUrl,
                        "chartimages",
                        () => GetRequestStringContent(new AIChartImagesRequestBody
                        {
                            FileURL = blobStorageAbsoluteUri,
                            Specifications = chartSpecResult.Data.Specifications
                        }),
                        "Chart Images",
                        cancellationToken);
                    
                    // A failed call yields null, and a successful call may still yield null when
                    // Data or its ChartImages is missing.
                    chartImages = chartImagesCreateResult.IsSuccessful
                        ? chartImagesCreateResult.Data?.ChartImages
                        : null;
                    // Either a failed call or a null image list skips BuildChartsAsync and only
                    // reports a warning; AnyRequestFailed is not touched.
                    chartsFailed = !chartImagesCreateResult.IsSuccessful || chartImages == null;
                }

                // Step 3: Build the charts into the report's charts folder.
                if (chartsFailed)
                    ReportProgress("Warning: Some images could not be generated. Charts will be skipped.");
                else
                    await BuildChartsAsync(chartImages, Path.Combine(reportFolder, CommonCloudConsts.AIChartsFolderName), cancellationToken);

                // Null when charts were skipped, otherwise the images that BuildChartsAsync wrote
                // under the report's charts folder.
                result.Data.AICharts = chartImages;
            }

            // Set even when some steps failed; partial failure is carried only by
            // AnyRequestFailed.
            result.IsSuccessful = true;
        }
        catch (Exception ex)
        {
            // Catches everything, including cancellation and errors from saving or building
            // charts, so callers have to check IsSuccessful and Exception.
            result.Exception = ex;
        }

        return result;
    }

    /// <summary>
    /// Runs the same sequence as ExecuteSingleAsync against the comparison endpoints. There is no
    /// separate cloud summary step, so CloudResult stays unset in the result, and chart
    /// specifications are requested with IsComparison set.
    /// </summary>
    public override async Task<DataResult<AIHttpProtocolWorkflowResult>> ExecuteComparisonAsync(AIHttpProtocolWorkflowRequest request)
    {
        var blobStorageAbsoluteUri = request.BlobStorageAbsoluteUri;
        var requestUrl = request.RequestUrl;
        var generateProtocolsForMatchingProfile = request.GenerateProtocolsForMatchingProfile;
        var generateProtocolsForOverall = request.GenerateProtocolsForOverall;
        var generateProtocolForOverallSingleMeasure = request.GenerateProtocolForOverallSingleMeasure;
        var selectedMeasureType = request.SelectedMeasureType;
        var dailySessionFrequency = request.DailySessionFrequency;
        var evaluateProfile = request.EvaluateProfile;
        var reportFolder = request.ReportFolder;
        var cancellationToken = request.CancellationToken;

        var result = new DataResult<AIHttpProtocolWorkflowResult>();
        var anyRequestFailed = false;

        try
        {
            // A single client serves all comparison steps and is disposed when the try block
            // exits.
            using var httpClient = CreateHttpClient();
            
            // 1) Overall protocol recommendation
            AIOverallProtocolsResponseBody overallData = null;
            if (generateProtocolsForOverall)
            {
                ReportProgress("Requesting overall protocol recommendations...");
                // Same request body as the single workflow, but sent to the comparison overall
                // endpoint.
                var overallCreateResult = await StartAndPollWithRetryAsync<AIOverallProtocolsResponseBody>(
                    httpClient,
                    requestUrl,
                    "protocols/comparisonoverall",
                    () => GetRequestStringContent(new AIOverallProtocolsRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        DailySessionFrequency = dailySessionFrequency,
                    }),
                    "Overall Protocols",
                    cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                
                if (overallCreateResult.IsSuccessful && overallCreateResult.Data != null)
                    overallData = overallCreateResult.Data;
                else
                    anyRequestFailed = MarkStepFailed("Overall protocol recommendations");
            }
            
            // 2) Optional single-measure overall protocol (D/T/A), separate from GenerateProtocolsForOverall
            AIOverallProtocolsResponseBody overallSingleMeasureData = null;
            if (generateProtocolForOverallSingleMeasure)
            {
                ReportProgress("Requesting overall single-measure neurofeedback protocol recommendation...");
                // Uses the same request body type as the single workflow, carrying the selected
                // measure type.
                var singleMeasureOverallCreateResult = await StartAndPollWithRetryAsync<AIOverallProtocolsResponseBody>(
                    httpClient,
                    requestUrl,
                    "protocols/comparisonoverallsinglemeasure",
                    () => GetRequestStringContent(new AIOverallSingleMeasureProtocolsRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        DailySessionFrequency = dailySessionFrequency,
                        MeasureType = selectedMeasureType
                    }),
                    "Overall Single Measure",
                    cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                
                if (singleMeasureOverallCreateResult.IsSuccessful && singleMeasureOverallCreateResult.Data != null)
                    overallSingleMeasureData = singleMeasureOverallCreateResult.Data;
                else
                    anyRequestFailed = MarkStepFailed("Overall single-measure protocol recommendation");
            }
            
            // 3) Comparison summaries per profile, then comparison impression
            ReportProgress("Requesting comparison analysis from AI service...");
            // Filled per assistant type below and then reused by the impression, protocol and
            // chart requests.
            var nfAISummaries = new List<NFAISummary>();
            var selectedAssistantTypes = ProfileProcessFactory.GetSelectedAssistantTypes(evaluateProfile);
            foreach (var assistantType in selectedAssistantTypes)
            {
                ReportProgress($"Requesting AI comparison summary for {assistantType}...");
                // Each assistant type gets its own comparison summary request, so one failing type
                // does not drop the summaries of the others.
                var summaryProfileResult = await StartAndPollWithRetryAsync<AIProfileSummaryResponseBody>(
                    httpClient,
                    requestUrl,
                    "comparisonsummary/profile",
                    () => GetRequestStringContent(new AIProfileSummaryRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        ProfileProcessesDto = new List<ProfileProcessRequestDto>
                        {
                            new() { NFProfileAssistantType = assistantType, DailySessionFrequency = dailySessionFrequency }
                        }
                    }),
                    $"AI Comparison Summary ({assistantType})",
                    cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                
                if (summaryProfileResult.IsSuccessful && summaryProfileResult.Data?.NFAISummaries != null)
                    nfAISummaries.AddRange(summaryProfileResult.Data.NFAISummaries);
                else
                    anyRequestFailed = MarkStepFailed($"AI Comparison Summary ({assistantType})");
            }
            
            ReportProgress("Requesting comparison impression from AI service...");
            // Unlike the single workflow there is no preceding summary call; the impression rests
            // only on the per-type comparison summaries.
            var impressionCreateResult = await StartAndPollWithRetryAsync<AIImpressionResponseBody>(
                httpClient,
                requestUrl,
                "comparisonimpression",
                () => GetRequestStringContent(new AIImpressionRequestBody
                {
                    FileURL = blobStorageAbsoluteUri,
                    Summaries = nfAISummaries,
                }),
                "Comparison Impression",
                cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            
            // Stay empty when the comparison impression fails, matching the single workflow.
            var impressionHtml = string.Empty;
            var conclusionHtml = string.Empty;
            if (impressionCreateResult.IsSuccessful && impressionCreateResult.Data != null)
            {
                impressionHtml = impressionCreateResult.Data.ImpressionHtml;
                conclusionHtml = impressionCreateResult.Data.ConclusionHtml;
            }
            else
            {
                anyRequestFailed = MarkStepFailed("AI Comparison Impression");
            }
            
            // If the user checked GenerateProtocolsForMatchingProfile, run the protocol check for each profile process
            if (generateProtocolsForMatchingProfile)
            {
                // Only profiles that produced a comparison summary get a protocol request.
                foreach (var summary in nfAISummaries)
                {
                    ReportProgress($"Requesting protocol recommendations for {summary.NFProfileAssistantType}...");
                    var profileProcess = AIProfilingReportHelper.GetProfileProcesses(new List<NFAISummary> { summary }, dailySessionFrequency);
                    
                    var protocolProfileResult = await StartAndPollWithRetryAsync<AIProfileProtocolsResponseBody>(
                        httpClient,
                        requestUrl,
                        "protocols/comparisonprofile",
                        () => GetRequestStringContent(new AIProfileProtocolsRequestBody
                        {
                            FileURL = blobStorageAbsoluteUri,
                            ProfileProcessesDto = profileProcess
                        }),
                        $"Profile Protocols ({summary.NFProfileAssistantType})",
                        cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    // The returned summaries are merged into nfAISummaries, so the saved protocols
                    // and chart specifications reflect them.
                    if (protocolProfileResult.IsSuccessful && protocolProfileResult.Data != null)
                        MergeProfileProtocols(nfAISummaries, protocolProfileResult.Data.NFAISummaries);
                    else
                        anyRequestFailed = MarkStepFailed($"Protocol recommendation for {summary.NFProfileAssistantType}");
                }
            }

            // Save the generated protocols
            await SaveProtocols(overallData?.ProtocolRecommendationsResult,
                overallSingleMeasureData?.ProtocolRecommendationsResult, selectedMeasureType, nfAISummaries, reportFolder, request.ReportTimestamp);

            // CloudResult is not set here because the comparison workflow never requests a cloud
            // summary.
            result.Data = new AIHttpProtocolWorkflowResult
            {
                Impression = impressionHtml,
                Conclusion = conclusionHtml,
                NFAISummaries = nfAISummaries,
                OverallProtocolRecommendations = overallData?.ProtocolRecommendationsResult,
                OverallSingleMeasureProtocolRecommendations = overallSingleMeasureData?.ProtocolRecommendationsResult,
                AnyRequestFailed = anyRequestFailed,
            };

            // 4) AI chart specifications and image generation (when user checked "Include AI Generated Charts")
            if (request.IncludeAIGeneratedGraphs)
            {
                // Step 1: Get chart specification blueprints from AI, passing the NFAI summaries.
                ReportProgress("Requesting chart specifications from AI service...");
                // IsComparison is the only difference from the single workflow's chart
                // specification request.
                var chartSpecResult = await StartAndPollWithRetryAsync<AIChartSpecificationResponseBody>(
                    httpClient,
                    requestUrl,
                    "chartspecs",
                    () => GetRequestStringContent(new AIChartSpecificationRequestBody
                    {
                        FileURL = blobStorageAbsoluteUri,
                        Profiles = nfAISummaries,
                        IsComparison = true
                    }),
                    "Chart Specification",
                    cancellationToken);
                
                List<AIChartImageDto> chartImages = null;
                var chartsFailed = !chartSpecResult.IsSuccessful || chartSpecResult.Data == null;
                if (!chartsFailed)
                {
                    // Step 2: Call the image generation endpoint.
                    ReportProgress("Generating chart images...");
                    var chartImagesCreateResult = await StartAndPollWithRetryAsync<AIChartGenerationResponseBody>(
                        httpClient,
                        requestUrl,
                        "chartimages",
                        () => GetRequestStringContent(new AIChartImagesRequestBody
                        {
                            FileURL = blobStorageAbsoluteUri,
                            Specifications = chartSpecResult.Data.Specifications
                        }),
                        "Chart Images",
                        cancellationToken);
                    
                    chartImages = chartImagesCreateResult.IsSuccessful
                        ? chartImagesCreateResult.Data?.ChartImages
                        : null;
                    chartsFailed = !chartImagesCreateResult.IsSuccessful || chartImages == null;
                }

                // Step 3: Build the charts into the report's charts folder.
                if (chartsFailed)
                    ReportProgress("Warning: Some images could not be generated. Charts will be skipped.");
                else
                    await BuildChartsAsync(chartImages, Path.Combine(reportFolder, CommonCloudConsts.AIChartsFolderName), cancellationToken);

                // Null when either chart step failed, as in the single workflow.
                result.Data.AICharts = chartImages;
            }

            // Partial failures still end in success, and the caller reads them through
            // AnyRequestFailed.
            result.IsSuccessful = true;
        }
        catch (Exception ex)
        {
            // Any exception, including cancellation, is kept in the result instead of propagating.
            result.Exception = ex;
        }

        return result;
    }

    /// <summary>
    /// Fetches the stimulation protocol list with one GET and deserializes the JSON body into
    /// StimProtocolEntry objects.
    /// </summary>
    public override async Task<DataResult<List<StimProtocolEntry>>> GetStimProtocolList(string apiBaseUrl)
    {
        // Created outside the try block, so an exception from CreateHttpClient propagates to the
        // caller instead of being stored in the result.
        using var httpClient = CreateHttpClient();
        var result = new DataResult<List<StimProtocolEntry>>();
        try
        {
            // The path is appended as a plain string, so apiBaseUrl is used exactly as given with
            // no separator handling.
            var url = apiBaseUrl + "/getstimprotocols";

            var response = await httpClient.GetAsync(url);

            // 401 and 403 are handled before EnsureSuccessStatusCode so they produce a dedicated
            // authorization exception instead of a generic HTTP error.
            if (response.StatusCode == HttpStatusCode.Unauthorized ||
                response.StatusCode == HttpStatusCode.Forbidden)
            {
                // Thrown inside the try block, so it ends up in result.Exception rather than
                // reaching the caller.
                throw new FacilityAuthorizationDeniedException(
                    "Your facility is not authorized to use this feature. Please contact NordeNix for assistance.");
            }

            // Any other non-success status throws HttpRequestException, which is also captured in
            // the result.
            response.EnsureSuccessStatusCode();
            var json = await response.Content.ReadAsStringAsync();
            // A JSON body of null deserializes to null, which leaves Data null while IsSuccessful
            // is still set to true.
            List<StimProtocolEntry> entries = JsonConvert.DeserializeObject<List<StimProtocolEntry>>(json);
            result.Data = entries;
            result.IsSuccessful = true;
        }
        catch (Exception ex)
        {
            // Deserialization errors and the errors above all land here, leaving IsSuccessful
            // unset.
            result.Exception = ex;
        }
        // Always returns a result object; failures are reported only through its Exception.
        return result;
    }
}
