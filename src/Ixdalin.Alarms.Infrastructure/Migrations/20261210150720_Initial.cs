/*
 * Builds the alarm database schema on SQL Server and tears it down again. Up creates the three
 * lookup tables first, then the request log, rules, triggers, alarms and the two per-alarm child
 * tables. It then seeds the lookup rows and adds the indexes, and it creates each table only after
 * every table its foreign keys point at. Down drops the same tables in reverse dependency order,
 * so no drop hits a table that another still references. Only AlarmHistories gets a
 * database-generated key; every other table takes the key values that the application or the seed
 * step provides.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Ixdalin.Alarms.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Lookup table for alarm categories. Id has no identity annotation, so rows keep the
            // explicit ids that the seed step inserts and that category references store.
            migrationBuilder.CreateTable(
                name: "AlarmCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlarmCategories", x => x.Id);
                });

            // Lookup table for priorities, referenced by alarms, by a rule's default priority and
            // by a trigger's optional override.
            migrationBuilder.CreateTable(
                name: "AlarmPriorities",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlarmPriorities", x => x.Id);
                });

            // Lookup table for statuses; as in the other lookups, a row's Name is required and
            // capped at 200 characters.
            migrationBuilder.CreateTable(
                name: "AlarmStatuses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(200)", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlarmStatuses", x => x.Id);
                });

            // Log of handled request ids. The primary key on Id means a second row for the same
            // request id cannot be inserted. Name is required, and Time is a datetime2 without an
            // offset, unlike the datetimeoffset columns elsewhere.
            migrationBuilder.CreateTable(
                name: "ClientRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Time = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientRequests", x => x.Id);
                });

            // Alarm rules. Tags is kept as a single text column. RowVersion is a SQL Server
            // rowversion that the server changes on every write of the row, so an update that
            // expects an older value can be detected as a concurrency conflict.
            migrationBuilder.CreateTable(
                name: "AlarmRules",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Instructions = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AlarmCategoryId = table.Column<int>(type: "int", nullable: false),
                    Tags = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultPriorityId = table.Column<int>(type: "int", nullable: false),
                    RowVersion = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlarmRules", x => x.Id);
                    // Restrict means a category row cannot be deleted while a rule still points at
                    // it.
                    table.ForeignKey(
                        name: "FK_AlarmRules_AlarmCategories_AlarmCategoryId",
                        column: x => x.AlarmCategoryId,
                        principalTable: "AlarmCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The default priority is required, so every rule has one, and Restrict
                    // likewise blocks deleting a priority that is in use.
                    table.ForeignKey(
                        name: "FK_AlarmRules_AlarmPriorities_DefaultPriorityId",
                        column: x => x.DefaultPriorityId,
                        principalTable: "AlarmPriorities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Event triggers of a rule. EventSourceIds holds the whole list of source ids in one
            // text column. PriorityOverrideId is nullable because a trigger may leave the rule's
            // default priority in place.
            migrationBuilder.CreateTable(
                name: "AlarmEventTriggers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    EventTypeId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventDomainId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventSourceIds = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PriorityOverrideId = table.Column<int>(type: "int", nullable: true),
                    AlarmRuleId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlarmEventTriggers", x => x.Id);
                    // Restrict on the optional override means a priority used by any trigger
                    // cannot be deleted; a null override references nothing.
                    table.ForeignKey(
                        name: "FK_AlarmEventTriggers_AlarmPriorities_PriorityOverrideId",
                        column: x => x.PriorityOverrideId,
                        principalTable: "AlarmPriorities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade means deleting a rule removes its triggers with it, so triggers
                    // never outlive their rule.
                    table.ForeignKey(
                        name: "FK_AlarmEventTriggers_AlarmRules_AlarmRuleId",
                        column: x => x.AlarmRuleId,
                        principalTable: "AlarmRules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Alarms. AlarmRuleId is nullable because an alarm created with an empty rule id
            // stores no rule. SourceId, DivisionId and Owner are capped at 450 characters, which
            // keeps them within the 900-byte key size that SQL Server allows for an index, unlike
            // the nvarchar(max) text columns. RowVersion serves the same concurrency check as on
            // rules.
            migrationBuilder.CreateTable(
                name: "Alarms",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    AlarmRuleId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Instructions = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Notes = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SourceId = table.Column<string>(type: "nvarchar(450)", maxLength: 450, nullable: true),
                    DivisionId = table.Column<string>(type: "nvarchar(450)", maxLength: 450, nullable: true),
                    AlarmStatusId = table.Column<int>(type: "int", nullable: false),
                    AlarmPriorityId = table.Column<int>(type: "int", nullable: false),
                    AlarmCategoryId = table.Column<int>(type: "int", nullable: false),
                    Owner = table.Column<string>(type: "nvarchar(450)", maxLength: 450, nullable: true),
                    CreatedOn = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LastUpdatedOn = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    LastUpdatedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ResolvedOn = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    ResolvedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Resolution = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RowVersion = table.Column<byte[]>(type: "rowversion", rowVersion: true, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Alarms", x => x.Id);
                    // Status, priority and category ids are all required and all use Restrict, so
                    // lookup rows still used by alarms cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Alarms_AlarmCategories_AlarmCategoryId",
                        column: x => x.AlarmCategoryId,
                        principalTable: "AlarmCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Alarms_AlarmPriorities_AlarmPriorityId",
                        column: x => x.AlarmPriorityId,
                        principalTable: "AlarmPriorities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // No delete action is given for the rule link, so the database refuses to
                    // delete a rule that alarms still reference, rather than cascading or clearing
                    // the link.
                    table.ForeignKey(
                        name: "FK_Alarms_AlarmRules_AlarmRuleId",
                        column: x => x.AlarmRuleId,
                        principalTable: "AlarmRules",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Alarms_AlarmStatuses_AlarmStatusId",
                        column: x => x.AlarmStatusId,
                        principalTable: "AlarmStatuses",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Event details of an alarm, each with a required event Guid and timestamp; the rest
            // of the event data is optional text.
            migrationBuilder.CreateTable(
                name: "AlarmDetails",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    EventGuid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    EventExternId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventDomainId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventSourceId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventSourceName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventTimestamp = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    EventTypeId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AlarmId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlarmDetails", x => x.Id);
                    // Cascade means deleting an alarm also deletes its details.
                    table.ForeignKey(
                        name: "FK_AlarmDetails_Alarms_AlarmId",
                        column: x => x.AlarmId,
                        principalTable: "Alarms",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Change log of alarms. Id is an identity column that starts at 1 and rises by 1, the
            // only database-generated key in the schema. OldValues and NewValues hold each entry's
            // changed fields as text.
            migrationBuilder.CreateTable(
                name: "AlarmHistories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ChangedOn = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    ChangedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OldValues = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    NewValues = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    AlarmId = table.Column<Guid>(type: "uniqueidentifier", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlarmHistories", x => x.Id);
                    // Cascade means an alarm's history entries are removed together with the
                    // alarm.
                    table.ForeignKey(
                        name: "FK_AlarmHistories_Alarms_AlarmId",
                        column: x => x.AlarmId,
                        principalTable: "Alarms",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Seed rows for the lookups, whose ids are what the foreign key columns store. When
            // such a row is read, the materialization interceptor swaps in the enumeration value
            // with the same Id, if one exists.
            migrationBuilder.InsertData(
                table: "AlarmCategories",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "Threat" },
                    { 2, "Critical" },
                    { 3, "Warning" },
                    { 4, "Maintenance" }
                });

            // Three priorities; a rule default and any non-null trigger override must point at one
            // of these ids.
            migrationBuilder.InsertData(
                table: "AlarmPriorities",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "Low" },
                    { 2, "Normal" },
                    { 3, "High" }
                });

            // Five statuses; an alarm's status id must be one of these, because the foreign key
            // rejects any other value.
            migrationBuilder.InsertData(
                table: "AlarmStatuses",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "New" },
                    { 2, "InProgress" },
                    { 3, "OnHold" },
                    { 4, "Closed" },
                    { 5, "Deleted" }
                });

            // Each foreign key column gets its own index, so joins and cascading or restricted
            // deletes can find dependent rows without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_AlarmDetails_AlarmId",
                table: "AlarmDetails",
                column: "AlarmId");

            // Finds a rule's triggers, which the cascade from AlarmRules also relies on.
            migrationBuilder.CreateIndex(
                name: "IX_AlarmEventTriggers_AlarmRuleId",
                table: "AlarmEventTriggers",
                column: "AlarmRuleId");

            // Lets a priority delete check for triggers that override to it.
            migrationBuilder.CreateIndex(
                name: "IX_AlarmEventTriggers_PriorityOverrideId",
                table: "AlarmEventTriggers",
                column: "PriorityOverrideId");

            // Finds an alarm's history entries.
            migrationBuilder.CreateIndex(
                name: "IX_AlarmHistories_AlarmId",
                table: "AlarmHistories",
                column: "AlarmId");

            migrationBuilder.CreateIndex(
                name: "IX_AlarmRules_AlarmCategoryId",
                table: "AlarmRules",
                column: "AlarmCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_AlarmRules_DefaultPriorityId",
                table: "AlarmRules",
                column: "DefaultPriorityId");

            migrationBuilder.CreateIndex(
                name: "IX_Alarms_AlarmCategoryId",
                table: "Alarms",
                column: "AlarmCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_Alarms_AlarmPriorityId",
                table: "Alarms",
                column: "AlarmPriorityId");

            // Finds the alarms raised by a rule; rows with a null rule id are indexed as well.
            migrationBuilder.CreateIndex(
                name: "IX_Alarms_AlarmRuleId",
                table: "Alarms",
                column: "AlarmRuleId");

            migrationBuilder.CreateIndex(
                name: "IX_Alarms_AlarmStatusId",
                table: "Alarms",
                column: "AlarmStatusId");

            // The only index not on a foreign key; it orders alarms by creation time for range
            // filters such as alarms created before a cutoff.
            migrationBuilder.CreateIndex(
                name: "IX_Alarms_CreatedOn",
                table: "Alarms",
                column: "CreatedOn");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Details, triggers and histories are dropped first because they reference Alarms and
            // AlarmRules.
            migrationBuilder.DropTable(
                name: "AlarmDetails");

            migrationBuilder.DropTable(
                name: "AlarmEventTriggers");

            migrationBuilder.DropTable(
                name: "AlarmHistories");

            // ClientRequests neither references nor is referenced by another table, so its place
            // in the order is free.
            migrationBuilder.DropTable(
                name: "ClientRequests");

            // Alarms is dropped before AlarmRules, which it references.
            migrationBuilder.DropTable(
                name: "Alarms");

            migrationBuilder.DropTable(
                name: "AlarmRules");

            // The lookup tables are dropped last, once no rule, trigger or alarm table points at
            // them.
            migrationBuilder.DropTable(
                name: "AlarmStatuses");

            migrationBuilder.DropTable(
                name: "AlarmCategories");

            migrationBuilder.DropTable(
                name: "AlarmPriorities");
        }
    }
}
