using System;
using System.Collections.Generic;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Ixdalin.Alarms.Infrastructure
{
    /// <summary>
    /// Builds the context for the EF Core tools (migrations) without the API host.
    /// </summary>
    public class AlarmContextDesignFactory : IDesignTimeDbContextFactory<AlarmContext>
    {
        public AlarmContext CreateDbContext(string[] args)
        {
            var options = new DbContextOptionsBuilder<AlarmContext>()
                .UseSqlServer("Server=.;Initial Catalog=Ixdalin.Alarms;Integrated Security=true;TrustServerCertificate=true")
                .Options;

            // A mediator without handlers: nothing is published at design time.
            var mediator = new Mediator(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? Array.CreateInstance(type.GetGenericArguments()[0], 0)
                : null);
            return new AlarmContext(options, mediator);
        }
    }
}
