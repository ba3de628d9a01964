using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Threading.Tasks;
using Ixdalin.Alarms.Api.Application.Commands;
using Ixdalin.Alarms.Api.Application.Services;
using Ixdalin.Alarms.Api.Authorization;
using Ixdalin.Alarms.Api.Models;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace Ixdalin.Alarms.Api.Controllers
{
	/// <summary>
	/// Handles alarms.
	/// </summary>
	[ApiVersion("1.0")]
	[Authorize(Policy = AlarmsApiPolicies.CanHandleAlarms)]
	[Route("api/[controller]")]
	[ApiController]
	public class AlarmsController : ControllerBase
	{
		private readonly ILogger<AlarmsController> _logger;
		private readonly IMediator _mediator;
		private readonly IAlarmService _alarmService;

		/// <summary>
		/// Initializes a new instance of the <see cref="AlarmsController"/> class. 
		/// </summary>
		/// <param name="logger">The logger.</param>
		/// <param name="mediator">The mediator.</param>
		/// <param name="alarmService">The alarm service.</param>
		public AlarmsController(ILogger<AlarmsController> logger, IMediator mediator, IAlarmService alarmService)
		{
			_logger = logger;
			_mediator = mediator;
			_alarmService = alarmService;
		}

		/// <summary>
		/// Gets the active alarms.
		/// </summary>
		/// <returns>A list of alarms matching the criteria.</returns>
		[HttpPost("all_active")]
		[Produces("application/json", Type = typeof(IList<AlarmModel>))]
		[SwaggerOperation(OperationId = "Alarms_GetActiveAlarms", Tags = new[] { "Alarms" })]
		public async Task<IActionResult> GetActiveAlarms([FromBody] AlarmQuery query)
		{
			// The body is not required here, so query can reach the service as null.
			var result = await _alarmService.GetActiveAlarmsAsync(query);
			return Ok(result);
		}

		/// <summary>
		/// Gets the users of the alarms.
		/// </summary>
		/// <returns>The list of users.</returns>
		[HttpGet("all_users")]
		[Produces("application/json", Type = typeof(IList<string>))]
		[SwaggerOperation(OperationId = "Alarms_GetAlarmUsers", Tags = new[] { "Alarms" })]
		public async Task<IActionResult> GetAlarmUsers()
		{
			var result = await _alarmService.GetUsersAsync();
			return Ok(result);
		}

		/// <summary>
		/// Gets the number of new alarm in this time.
		/// </summary>
		/// <returns>The number of new alarms.</returns>
		[HttpGet("active_count_new")]
		[Produces("application/json", Type = typeof(int))]
		[SwaggerOperation(OperationId = "Alarms_GetNumberOfNewAlarms", Tags = new[] { "Alarms" })]
		public async Task<IActionResult> GetNumberOfNewAlarmsAsync()
		{
			var result = await _alarmService.GetNumberOfNewAlarmsAsync();
			return Ok(result);
		}

		/// <summary>
		/// Gets the number of alarm in processing.
		/// </summary>
		/// <returns>The number of alarms.</returns>
		[HttpGet("active_count_inprocess")]
		[Produces("application/json", Type = typeof(int))]
		[SwaggerOperation(OperationId = "Alarms_GetNumberOfInProcessAlarms", Tags = new[] { "Alarms" })]
		public async Task<IActionResult> GetNumberOfInProcessAlarmsAsync()
		{
			var result = await _alarmService.GetNumberOfInProcessAlarmsAsync();
			return Ok(result);
		}

		/// <summary>
		/// Gets the specified alarm.
		/// </summary>
		/// <param name="alarmId">The alarm identifier.</param>
		/// <returns>The alarm as requested.</returns>
		[HttpGet("{alarmId}")]
		[Produces("application/json", Type = typeof(AlarmModel))]
		[SwaggerOperation(OperationId = "Alarms_Get", Tags = new[] { "Alarms" })]
		[ProducesResponseType((int)HttpStatusCode.NotFound)]
		public async Task<IActionResult> Get([Required] Guid alarmId)
		{
			var result = await _alarmService.GetAlarmAsync(alarmId);
			if (result == null)
			{
				_logger.LogWarning("Alarm with id {alarmId} was not found", alarmId);
				// The 404 body carries the requested id.
				return NotFound(alarmId);
			}

			return Ok(result);
		}

		/// <summary>
		/// Accepts an alarm.
		/// </summary>
		/// <param name="requestId">The request identifier.</param>
		/// <param name="command">The accept alarm command.</param>
		/// <returns>The response of the request is successful.</returns>
		[HttpPut("accept")]
		[Consumes("application/json")]
		[SwaggerOperation(OperationId = "Alarms_Accept", Tags = new[] { "Alarms" })]
		[ProducesResponseType((int)HttpStatusCode.NoContent)]
		public async Task<IActionResult> AcceptAlarm([FromBody][Required] AcceptAlarmCommand command, [Required][FromHeader(Name = "x-requestid")] string requestId)
		{
			// x-requestid must parse as a non-empty Guid. It is handed to IdentifiedCommand with
			// the command.
			if (!Guid.TryParse(requestId, out Guid guid) || guid == Guid.Empty)
			{
				return BadRequest();
			}

			IdentifiedCommand<AcceptAlarmCommand, ApiResponse> identifiedCommand = new IdentifiedCommand<AcceptAlarmCommand, ApiResponse>(command, guid);
			var result = await _mediator.Send<ApiResponse>(identifiedCommand);
			// A null result gives 400 with no body.
			if (result == null)
			{
				return BadRequest();
			}

			if (result.Successful)
			{
				return NoContent();
			}
			else
			{
				// Every failure becomes 400, whatever code the ApiResponse carries. The code
				// travels only in the body.
				return BadRequest(result);
			}
		}

		/// <summary>
		/// Updates an alarm.
		/// </summary>
		/// <param name="requestId">The request identifier.</param>
		/// <param name="command">The change alarm command.</param>
		/// <returns>The response of the request is successful.</returns>
		[HttpPut("update")]
		[Consumes("application/json")]
		[SwaggerOperation(OperationId = "Alarms_Update", Tags = new[] { "Alarms" })]
		[ProducesResponseType((int)HttpStatusCode.NoContent)]
		public async Task<IActionResult> UpdateAlarm([FromBody][Required] UpdateAlarmCommand command, [Required][FromHeader(Name = "x-requestid")] string requestId)
		{
			// Same request-id rule as AcceptAlarm: a non-empty Guid, or 400.
			if (!Guid.TryParse(requestId, out Guid guid) || guid == Guid.Empty)
			{
				return BadRequest();
			}

			IdentifiedCommand<UpdateAlarmCommand, ApiResponse> identifiedCommand = new IdentifiedCommand<UpdateAlarmCommand, ApiResponse>(command, guid);
			var result = await _mediator.Send<ApiResponse>(identifiedCommand);
			if (result == null)
			{
				return BadRequest();
			}

			if (result.Successful)
			{
				return NoContent();
			}
			else
			{
				// As with accept, every failure is 400 and the ApiResponse body carries the real
				// code.
				return BadRequest(result);
			}
		}

		/// <summary>
		/// Closes an alarm.
		/// </summary>
		/// <param name="requestId">The request identifier.</param>
		/// <param name="command">The close alarm command.</param>
		/// <returns>The response of the request is successful.</returns>
		[HttpPut("close")]
		[Consumes("application/json")]
		[SwaggerOperation(OperationId = "Alarms_Close", Tags = new[] { "Alarms" })]
		[ProducesResponseType((int)HttpStatusCode.NoContent)]
		public async Task<IActionResult> CloseAlarm([FromBody][Required] CloseAlarmCommand command, [Required][FromHeader(Name = "x-requestid")] string requestId)
		{
			// Same request-id rule as AcceptAlarm: a non-empty Guid, or 400.
			if (!Guid.TryParse(requestId, out Guid guid) || guid == Guid.Empty)
			{
				return BadRequest();
			}

			IdentifiedCommand<CloseAlarmCommand, ApiResponse> identifiedCommand = new IdentifiedCommand<CloseAlarmCommand, ApiResponse>(command, guid);
			var result = await _mediator.Send<ApiResponse>(identifiedCommand);
			if (result == null)
			{
				return BadRequest();
			}

			if (result.Successful)
			{
				return NoContent();
			}
			else
			{
				return BadRequest(result);
			}
		}

		/// <summary>
		/// Marks an alarm for delete.
		/// </summary>
		/// <param name="requestId">The request identifier.</param>
		/// <param name="command">The mark delete alarm command.</param>
		/// <returns>The response of the request is successful.</returns>
		[HttpPut("markdelete")]
		[Consumes("application/json")]
		[SwaggerOperation(OperationId = "Alarms_MarkDelete", Tags = new[] { "Alarms" })]
		[ProducesResponseType((int)HttpStatusCode.NoContent)]
		public async Task<IActionResult> MarkDeleteAlarm([FromBody][Required] MarkDeleteAlarmCommand command, [Required][FromHeader(Name = "x-requestid")] string requestId)
		{
			// Same request-id rule as AcceptAlarm: a non-empty Guid, or 400.
			if (!Guid.TryParse(requestId, out Guid guid) || guid == Guid.Empty)
			{
				return BadRequest();
			}

			IdentifiedCommand<MarkDeleteAlarmCommand, ApiResponse> identifiedCommand = new IdentifiedCommand<MarkDeleteAlarmCommand, ApiResponse>(command, guid);
			var result = await _mediator.Send<ApiResponse>(identifiedCommand);
			if (result == null)
			{
				return BadRequest();
			}

			if (result.Successful)
			{
				return NoContent();
			}
			else
			{
				// Failures such as 401, 404, 409 or 500 in the ApiResponse all go out as HTTP 400,
				// with the code only in the body.
				return BadRequest(result);
			}
		}

		/// <summary>
		/// Resets the alarms.
		/// </summary>
		/// <param name="requestId">The request identifier.</param>
		/// <param name="command">The reset alarms command.</param>
		/// <returns>The response of the request is successful.</returns>
		[HttpPut("reset")]
		[Consumes("application/json")]
		[SwaggerOperation(OperationId = "Alarms_Reset", Tags = new[] { "Alarms" })]
		[ProducesResponseType((int)HttpStatusCode.NoContent)]
		public async Task<IActionResult> ResetAlarms([FromBody][Required] ResetAlarmCommand command, [Required][FromHeader(Name = "x-requestid")] string requestId)
		{
			// Same request-id rule as AcceptAlarm: a non-empty Guid, or 400.
			if (!Guid.TryParse(requestId, out Guid guid) || guid == Guid.Empty)
			{
				return BadRequest();
			}

			IdentifiedCommand<ResetAlarmCommand, ApiResponse> identifiedCommand = new IdentifiedCommand<ResetAlarmCommand, ApiResponse>(command, guid);
			var result = await _mediator.Send<ApiResponse>(identifiedCommand);
			if (result == null)
			{
				return BadRequest();
			}

			if (!result.Successful)
			{
				// Reset is the only action in this controller that maps a failure code: 401 passes
				// through, and anything else becomes 400.
				if (result.Error.Code == (int)HttpStatusCode.Unauthorized)
				{
					return Unauthorized(result);
				}
				else
				{
					return BadRequest(result);
				}
			}
			
			return NoContent();
		}
	}
}
