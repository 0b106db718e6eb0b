/*
 * Implements a PowerShell Get-VaultModels cmdlet that echoes its parameters, then writes generated
 * C# model, context and, optionally, repository sources for an MSBuild project. ProcessRecord runs
 * once per pipeline input and hands the bound values to GenerateVaultModels. That method gets a
 * vault from the connection string, resolves paths against the project folder and calls the
 * FileGenerator steps in a fixed order. The list returned by the class-file step feeds the context
 * and repository steps, and the project is saved last.
 */
using Microsoft.Build.Evaluation;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using Project = Microsoft.Build.Evaluation.Project;

namespace VaultMapModule
{
    [Cmdlet(VerbsCommon.Get, "VaultModels")]
    public class VaultMapCmdlet : PSCmdlet
    {
        /// <summary>
        /// Name of the .csproj file, without its extension, looked for in the mapping folder.
        /// </summary>
        [Parameter(
            ValueFromPipelineByPropertyName = true,
            Mandatory = true
            )]
        public string ProjectName { get; set; }

        /// <summary>
        /// Optional; when null or empty, the current file-system location is used instead.
        /// </summary>
        [Parameter(
            ValueFromPipelineByPropertyName = true
            )]
        public string ProjectPath { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName = true
            )]
        public string ConnectionString { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName = true
            )]
        public bool GenerateRepositories { get; set; }

        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            WriteObject(string.Format("ProjectName: {0}", ProjectName));
            WriteObject(string.Format("ProjectPath: {0}", ProjectPath));
            // A null or empty connection string is printed as it is; any other value is shown as
            // four asterisks.
            WriteObject(string.Format("ConnectionString: {0}", string.IsNullOrEmpty(ConnectionString) ? ConnectionString : "****"));
            WriteObject(string.Format("GenerateRepositories: {0}", GenerateRepositories));

            GenerateVaultModels(ProjectName, ConnectionString, ProjectPath, GenerateRepositories);
        }

        private void GenerateVaultModels(string projectName, string connectionString, string projectPath, bool generateRepositories)
        {
            FileGenerator fileGenerator = new FileGenerator(this);
            WriteObject("Get vault instance");
            var vault = fileGenerator.GetVault(connectionString);

            // Without a project path, the project is the one in the current location.
            var mappingPath = string.IsNullOrEmpty(projectPath) ? SessionState.Path.CurrentFileSystemLocation.ProviderPath : projectPath;
            // For example, name "Shop" and folder C:\src give C:\src\Shop.csproj.
            var projectFileName = Path.Combine(mappingPath, projectName + ".csproj");
            // The trailing separator marks a directory path, for example C:\src\VaultModels\.
            var csVaultModelsPath = Path.Combine(mappingPath, "VaultModels") + Path.DirectorySeparatorChar;
            var csVaultRepositoriesPath = Path.Combine(mappingPath, "VaultRepositories") + Path.DirectorySeparatorChar;
            WriteObject("Load project");
            using ProjectCollection pc = new ProjectCollection();
            Project project = pc.LoadProject(projectFileName);
            // MSBuild returns an empty string when RootNamespace is not defined.
            string rootNamespace = project.GetPropertyValue("RootNamespace");

            WriteObject("Generate BaseModel Class File");
            fileGenerator.GenerateBaseClassFiles(vault, rootNamespace, csVaultModelsPath, project);

            WriteObject("Generate Class Files");
            // These names are reused by the context and repository steps, so this step must run
            // before them.
            List<string> baseFiles = fileGenerator.GenerateClassFiles(vault, rootNamespace, csVaultModelsPath, project);
            WriteObject("Generate Context File");
            fileGenerator.GenerateContextFile(vault, rootNamespace, csVaultModelsPath, project, baseFiles);

            if (generateRepositories)
            {
                WriteObject("Generate BaseRepository Class File");
                fileGenerator.GenerateBaseRepositoryFiles(vault, rootNamespace, project, csVaultRepositoriesPath);

                WriteObject("Generate Repository Files");
                fileGenerator.GenerateRepositoryFiles(vault, rootNamespace, project, csVaultRepositoriesPath, baseFiles);
            }

            WriteObject("Generate MProperty File");
            fileGenerator.GenerateMPropertyFile(vault, rootNamespace, csVaultModelsPath, project);

            WriteObject("Save project");
            // Runs after every generator step, so the project object passed to each of them is
            // written to disk.
            project.Save();

        }
    }
}
