/*
 * Compiles a one-entity Item model for SQL Server and generates insert and update SQL without
 * touching a database, checking which period columns TemporalTableInterceptor drops with its
 * default names and with a supplied list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.Linq;
using PelleVia.EntityFramework;
using Xunit;

namespace PelleVia.Tests
{
    public class TemporalTableInterceptorTests
    {
        public class Item
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public DateTime SysStartTime { get; set; }
            public DateTime SysEndTime { get; set; }
        }

        // Builds the store-level insert and update trees for Item and returns the SQL that EF's
        // SQL Server provider writes for them with the given interceptor registered.
        private static string[] WriteSql(IDbInterceptor interceptor)
        {
            var builder = new DbModelBuilder();
            builder.Entity<Item>();
            // The 2012 manifest token lets the model compile offline; the SqlConnection is not
            // opened and only its metadata workspace is used.
            var workspace = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2012")).Compile()
                .CreateObjectContext<ObjectContext>(new SqlConnection()).MetadataWorkspace;
            var target = workspace.GetItems<EntityContainer>(DataSpace.SSpace).Single().BaseEntitySets.Single().Scan().BindAs("target");
            // Each clause sets its column to a typed null, so every column shows up in the SQL
            // unless the interceptor drops its clause.
            var clauses = new[] { "Name", "SysStartTime", "SysEndTime" }.Select(name => target.Variable.Property(name))
                .Select(property => (DbModificationClause)DbExpressionBuilder.SetClause(property, property.ResultType.Null())).ToList().AsReadOnly();
            var trees = new DbCommandTree[]
            {
                new DbInsertCommandTree(workspace, DataSpace.SSpace, target, clauses, null),
                new DbUpdateCommandTree(workspace, DataSpace.SSpace, target, target.Variable.Property("Id").Equal(DbExpression.FromInt32(5)), clauses, null)
            };
            // Interceptor registration is process-wide, so it is added only around SQL generation
            // and removed in finally even if generation throws.
            DbInterception.Add(interceptor);
            try
            {
                return trees.Select(tree => SqlProviderServices.Instance.CreateCommandDefinition(tree).CreateCommand().CommandText).ToArray();
            }
            finally
            {
                DbInterception.Remove(interceptor);
            }
        }

        [Fact]
        public void InsertAndUpdateLeaveThePeriodColumnsToTheDatabase()
        {
            foreach (var sql in WriteSql(new TemporalTableInterceptor()))
            {
                Assert.Contains("[Name]", sql);
                // Name has no special role and must still be written, while neither period column
                // may appear at all.
                Assert.DoesNotContain("SysStartTime", sql);
                Assert.DoesNotContain("SysEndTime", sql);
            }
        }

        [Fact]
        public void NamesAddedToThePassedListAfterConstructionAreLeftOut()
        {
            var names = new List<string>();
            var interceptor = new TemporalTableInterceptor(names);
            // Added after construction; the assertions expect it to count, so the interceptor must
            // read this list rather than a copy.
            names.Add("SysEndTime");

            var insert = WriteSql(interceptor)[0];

            // SysStartTime stays in the insert, so a passed list replaces the default names
            // instead of adding to them.
            Assert.Contains("[SysStartTime]", insert);
            Assert.DoesNotContain("SysEndTime", insert);
        }
    }
}
