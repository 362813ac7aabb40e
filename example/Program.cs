// Example: the web service's part, done with this library. Prints the SQL that EF's SQL Server
// provider writes for an insert and an update with TemporalTableInterceptor registered (no
// connection is opened), stores each FILE in FOLDER and prints the reply the browser call gets.
// dotnet run --project example -- FOLDER FILE...
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using PelleVia;
using PelleVia.Common;
using PelleVia.EntityFramework;

DbInterception.Add(new TemporalTableInterceptor());
var builder = new DbModelBuilder();
builder.Entity<Document>();
var workspace = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2012")).Compile()
    .CreateObjectContext<ObjectContext>(new SqlConnection()).MetadataWorkspace;
var target = workspace.GetItems<EntityContainer>(DataSpace.SSpace).Single().BaseEntitySets.Single().Scan().BindAs("target");
var clauses = new[] { "Name", "SysStartTime", "SysEndTime" }.Select(name => target.Variable.Property(name))
    .Select(property => (DbModificationClause)DbExpressionBuilder.SetClause(property, property.ResultType.Null())).ToList().AsReadOnly();
foreach (var tree in new DbCommandTree[]
{
    new DbInsertCommandTree(workspace, DataSpace.SSpace, target, clauses, null),
    new DbUpdateCommandTree(workspace, DataSpace.SSpace, target, target.Variable.Property("Id").Equal(DbExpression.FromInt32(1)), clauses, null)
})
{
    Console.WriteLine(SqlProviderServices.Instance.CreateCommandDefinition(tree).CreateCommand().CommandText);
}

var content = new MultipartFormDataContent();
foreach (var file in args.Skip(1))
{
    content.Add(new ByteArrayContent(File.ReadAllBytes(file)), "file", Path.GetFileName(file));
}
var provider = await content.ReadAsMultipartAsync(new CustomMultipartFormDataStreamProvider(args[0]));

var reply = new AjaxResult(true, "Uploaded", new { Files = provider.FileData.Select(f => Path.GetFileName(f.LocalFileName)), Version = Helpers.GetVersion() });
Console.WriteLine(await new ObjectContent<AjaxResult>(reply, new JsonMediaTypeFormatter()).ReadAsStringAsync());

public class Document
{
    public int Id { get; set; }
    public string Name { get; set; }
    public DateTime SysStartTime { get; set; }
    public DateTime SysEndTime { get; set; }
}
