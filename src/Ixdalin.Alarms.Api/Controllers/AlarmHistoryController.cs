/*
 * Exposes one POST endpoint that takes an alarm history query from the JSON body, passes it to
 * IAlarmHistoryService and returns the result as a JSON list. Callers must satisfy the
 * ViewAlarmsChangeLog policy.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Application.Services;
using Ixdalin.Alarms.Api.Authorization;
using Ixdalin.Alarms.Api.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.Alarms.Api.Controllers
{
    [ApiVersion("1.0")]
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AlarmsApiPolicies.ViewAlarmsChangeLog)]
    public class AlarmHistoryController : ControllerBase
    {
        private readonly IAlarmHistoryService _alarmHistoryService;

        public AlarmHistoryController(IAlarmHistoryService alarmHistoryService)
        {
            _alarmHistoryService = alarmHistoryService;
        }

        [HttpPost("query")]
        [Consumes("application/json")]
        [Produces("application/json", Type = typeof(IList<AlarmAuditTrailModel>))]
        [SwaggerOperation(OperationId = "AlarmHistory_Query", Tags = new[] { "AlarmHistory" })]
        public async Task<IActionResult> Query([FromBody, Required]AlarmHistoryQuery query)
        {
            // A missing body returns a bare 400 here, so the service is never called with null.
            if (query == null)
            {
                return BadRequest();
            }

            var result = await _alarmHistoryService.QueryAsync(query);
            return Ok(result);
        }
    }
}
