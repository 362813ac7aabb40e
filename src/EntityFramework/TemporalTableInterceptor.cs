using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;

namespace PelleVia.EntityFramework
{
    /// <summary>
    /// Removes system period columns from inserts and updates so the database can fill them itself,
    /// since a temporal table rejects explicit values for them.
    /// </summary>
    public class TemporalTableInterceptor : IDbCommandTreeInterceptor
    {
        private readonly List<string> _namesToIgnore = new List<string>();

        public TemporalTableInterceptor(string validFrom, string validTo)
        {
            _namesToIgnore = new List<string>() { validFrom, validTo };
        }

        /// <summary>
        /// The list is kept as passed, so later changes by the caller change what is ignored.
        /// </summary>
        public TemporalTableInterceptor(List<string> namesToIgnore)
        {
            _namesToIgnore = namesToIgnore;
        }

        public TemporalTableInterceptor()
        {
            _namesToIgnore = new List<string> { "SysStartTime", "SysEndTime" };
        }

        public void TreeCreated(DbCommandTreeInterceptionContext interceptionContext)
        {
            // Only store-level trees carry the column names that are matched against the ignore
            // list.
            if (interceptionContext.OriginalResult.DataSpace == System.Data.Entity.Core.Metadata.Edm.DataSpace.SSpace)
            {
                var insertCommand = interceptionContext.Result as DbInsertCommandTree;
                if (insertCommand != null)
                {
                    var setClauses = GenerateSetClauses(insertCommand.SetClauses);

                    // Command trees cannot be edited, so a new tree is built with the filtered set
                    // clauses and the same target and returning clause.
                    interceptionContext.Result = new DbInsertCommandTree(insertCommand.MetadataWorkspace, insertCommand.DataSpace,
                        insertCommand.Target, setClauses, insertCommand.Returning);
                }

                // An insert result is never an update tree, so at most one branch rewrites the
                // result.
                var updateCommand = interceptionContext.Result as DbUpdateCommandTree;
                if (updateCommand != null)
                {
                    var setClauses = GenerateSetClauses(updateCommand.SetClauses);

                    interceptionContext.Result = new DbUpdateCommandTree(updateCommand.MetadataWorkspace, updateCommand.DataSpace,
                        updateCommand.Target, updateCommand.Predicate, setClauses, updateCommand.Returning);
                }
            }
        }

        private System.Collections.ObjectModel.ReadOnlyCollection<DbModificationClause> GenerateSetClauses(IList<DbModificationClause> modificationClauses)
        {
            var setClausesList = new List<DbModificationClause>(modificationClauses);
            // Assumes each clause property is a property expression; a clause of another kind
            // throws here. Name matching is case-sensitive.
            setClausesList = setClausesList.Where(clause => !_namesToIgnore.Contains(((DbPropertyExpression)((DbSetClause)clause).Property).Property.Name)).ToList();

            return new System.Collections.ObjectModel.ReadOnlyCollection<DbModificationClause>(setClausesList);
        }
    }
}
