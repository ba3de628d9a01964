/*
 * Serves alarm-rule configuration to callers that pass the ConfigAlarmCategories policy. Reads go
 * straight to IAlarmRuleRepository, and the domain rules are mapped to AlarmRuleModel with
 * AutoMapper. Writes are sent as commands through MediatR, and each handler returns a response
 * carrying Successful, Payload and Error. The controller turns that response into an HTTP status:
 * 201 with a location for a create, 204 for trigger changes, and 400, 404 or 422 chosen from the
 * error code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using AutoMapper;
using Ixdalin.Alarms.Api.Application.Commands;
using Ixdalin.Alarms.Api.Authorization;
using Ixdalin.Alarms.Api.Models;
using Ixdalin.Alarms.Domain.AggregatesModel.AlarmRuleAggregate;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.Alarms.Api.Controllers
{
    [ApiVersion("1.0")]
    [Route("api/[controller]")]
    [ApiController]
    [Authorize(AlarmsApiPolicies.ConfigAlarmCategories)]
    public class AlarmRulesController : ControllerBase
    {
        private readonly ILogger<AlarmRulesController> _logger;
        private readonly IAlarmRuleRepository _ruleRepository;
        private readonly IMediator _mediator;
        private readonly IMapper _mapper;

        public AlarmRulesController(
            ILogger<AlarmRulesController> logger, 
            IAlarmRuleRepository ruleRepository,
            IMediator mediator,
            IMapper mapper)
        {
            _logger = logger;
            _ruleRepository = ruleRepository;
            _mediator = mediator;
            _mapper = mapper;
        }

        [HttpGet]
        [Produces("application/json", Type = typeof(IList<AlarmRuleModel>))]
        [SwaggerOperation(OperationId = "AlarmRules_GetAll", Tags = new[] { "AlarmRules" })]
        public async Task<IActionResult> GetAll()
        {
            // Every stored rule is mapped, so an empty repository gives 200 with an empty JSON
            // array rather than 404.
            var result = await _ruleRepository.GetAllAsync();
            return Ok(_mapper.Map<IList<AlarmRuleModel>>(result));
        }

        [HttpGet("{alarmRuleId}")]
        [Produces("application/json", Type = typeof(AlarmRuleModel))]
        [SwaggerOperation(OperationId = "AlarmRules_Get", Tags = new[] { "AlarmRules" })]
        public async Task<IActionResult> Get(Guid alarmRuleId)
        {
            var result = await _ruleRepository.GetAsync(alarmRuleId);
            // The repository returns null for an unknown id, and the caller gets 404 with no body.
            if (result == null)
            {
                _logger.LogWarning($"Alarm with id {alarmRuleId} was not found", alarmRuleId);
                return NotFound();
            }
            
            return Ok(_mapper.Map<AlarmRuleModel>(result));
        }
        
        [HttpPost]
        [Consumes("application/json")]
        [Produces("application/json", Type = typeof(AlarmRuleModel))]
        [SwaggerOperation(OperationId = "AlarmRules_Create", Tags = new[] { "AlarmRules" })]
        [ProducesResponseType(StatusCodes.Status201Created)]
        public async Task<ActionResult<AlarmRuleModel>> CreateRule([FromBody, Required]CreateAlarmRuleCommand createCommand)
        {
            var apiResult = await _mediator.Send(createCommand);
            // A response marked successful but carrying no Payload is also treated as a failure,
            // because the Location header below needs Payload.Id. The whole response object is
            // returned as the 400 body so the client can see the error.
            if (!apiResult.Successful || apiResult.Payload == null)
            {
                _logger.LogWarning("Failed to create alarm rule: {alarmName}", createCommand.Name ?? "<null>");
                return BadRequest(apiResult);
            }
            // Builds the Location header from the Get action with the new rule's id as
            // alarmRuleId, so it points at the single-rule GET route, and returns the mapped model
            // as the body.
            return CreatedAtAction(nameof(Get), new { alarmRuleId = apiResult.Payload.Id }, _mapper.Map<AlarmRuleModel>(apiResult.Payload));
        }

        [HttpPut("removeeventtrigger")]
        [Consumes("application/json")]
        [SwaggerOperation(OperationId = "AlarmRules_RemoveEventTrigger", Tags = new[] { "AlarmRules" })]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<IActionResult> RemoveEventTrigger([FromBody, Required]RemoveEventTriggerCommand removeCommand)
        {
            var apiResult = await _mediator.Send(removeCommand);
            // If the mediator returns no response at all, the caller gets a 400 with no body.
            if (apiResult == null)
            {
                return BadRequest();
            }

            if (!apiResult.Successful)
            {
                // Only error code 404 becomes NotFound. Any other code, for example 409, becomes
                // 400, and both carry the response object. This branch reads Error, so a failed
                // response is expected to carry one.
                return apiResult.Error.Code == StatusCodes.Status404NotFound ? NotFound(apiResult) : BadRequest(apiResult);
            }

            return NoContent();
        }

        [HttpPut("addeventtrigger")]
        [Consumes("application/json")]
        [SwaggerOperation(OperationId = "AlarmRules_AddEventTrigger", Tags = new[] { "AlarmRules" })]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<IActionResult> AddEventTrigger([FromBody, Required]AddEventTriggerCommand addCommand)
        {
            var apiResult = await _mediator.Send(addCommand);
            if (apiResult == null)
            {
                return BadRequest();
            }

            if (!apiResult.Successful)
            {
                // Unlike removal, only 422 is singled out here; a 404 from the handler is returned
                // as 400.
                return apiResult.Error.Code == StatusCodes.Status422UnprocessableEntity ? 
                    UnprocessableEntity(apiResult) : BadRequest(apiResult);
            }

            return NoContent();
        }
    }
}
