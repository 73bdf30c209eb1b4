/*
 * Contract for running AI protocol workflows over HTTP: single and comparison runs take the same
 * request type, every call is async and returns a DataResult wrapper, and progress text is
 * reported through ProgressEvent.
 */
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.WPF.Models.AIProfilingReport;
using Zalbezo.Common.DataTypes.Results;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface IAIHttpWorkflow
    {
        event EventHandler<string> ProgressEvent;

        Task<DataResult<AIHttpProtocolWorkflowResult>> ExecuteSingleAsync(AIHttpProtocolWorkflowRequest request);

        Task<DataResult<AIHttpProtocolWorkflowResult>> ExecuteComparisonAsync(AIHttpProtocolWorkflowRequest request);

        Task<DataResult<List<StimProtocolEntry>>> GetStimProtocolList(string apibaseUrl);
    }
}
