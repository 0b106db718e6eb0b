/*
 * Integration tests that run the Get-VaultModels cmdlet end to end. Each test writes a bare SDK
 * project into a fresh temp folder, then runs the cmdlet through the local pwsh dotnet tool with
 * the module DLL from the test output folder. The tests then check the exit code, the text of the
 * generated files and the Compile items added to the project file. Dispose removes the folder
 * after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace VaultMap.Tests
{
    /// <summary>
    /// Runs Get-VaultModels in pwsh, the local dotnet tool, on a new project against the vault in
    /// vaults/, with the module built beside these tests.
    /// </summary>
    public class GetVaultModelsTests : IDisposable
    {
        /// <summary>
        /// VaultGuid names the vault the cmdlet logs in to; the other fields are passed to the
        /// cmdlet unchanged.
        /// </summary>
        private const string ConnectionString = "VaultGuid={6B2F1C3A-4D5E-4F60-8A71-92B3C4D5E6F7};AuthType=1;Protocol=ncacn_ip_tcp;Address=localhost;Port=2266";

        /// <summary>
        /// xUnit builds a new instance for every test, so this initializer gives each test its own
        /// empty folder.
        /// </summary>
        private readonly string projectPath = Directory.CreateTempSubdirectory("vaultmap").FullName;

        public GetVaultModelsTests()
        {
            // Default compile items are off, so the project lists only the Compile items the
            // cmdlet adds, which CompileItems then reads.
            File.WriteAllText(Path.Combine(projectPath, "Sample.csproj"),
                "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net10.0</TargetFramework>" +
                "<RootNamespace>Sample</RootNamespace><EnableDefaultCompileItems>false</EnableDefaultCompileItems></PropertyGroup></Project>");
        }

        public void Dispose()
        {
            Directory.Delete(projectPath, true);
        }

        private int GetVaultModels(string connectionString, bool generateRepositories, bool withProjectPath = true)
        {
            // Without a project path, the command first moves to the project folder, so the cmdlet
            // has to find the project from the current location.
            string getVaultModels = withProjectPath ? $"Get-VaultModels -ProjectPath '{projectPath}'" : $"Set-Location '{projectPath}'; Get-VaultModels";
            string module = Path.Combine(AppContext.BaseDirectory, "VaultMapModule.dll");
            var start = new ProcessStartInfo("dotnet");
            // ArgumentList passes each entry as one argument without manual quoting, and the whole
            // PowerShell script below becomes the single -Command argument.
            foreach (string argument in new[] { "tool", "run", "pwsh", "-NoProfile", "-NonInteractive", "-Command" })
            {
                start.ArgumentList.Add(argument);
            }
            // A C# bool interpolates as True or False, and the literal $ before it makes
            // PowerShell read it as a boolean, e.g. true gives "-GenerateRepositories $True".
            start.ArgumentList.Add($"Import-Module '{module}'; {getVaultModels} -ProjectName Sample -ConnectionString '{connectionString}' -GenerateRepositories ${generateRepositories}");

            using (Process pwsh = Process.Start(start))
            {
                // Output is not redirected, and the wait has no timeout, so a hanging cmdlet
                // blocks the test.
                pwsh.WaitForExit();
                return pwsh.ExitCode;
            }
        }

        private string Read(string file)
        {
            return File.ReadAllText(Path.Combine(projectPath, file));
        }

        private string[] CompileItems()
        {
            // This requires every Compile element to have an Include attribute; the written
            // project has no XML namespace, so the plain name matches.
            return XDocument.Load(Path.Combine(projectPath, "Sample.csproj")).Descendants("Compile").Select(x => x.Attribute("Include").Value).ToArray();
        }

        [Fact]
        public void WritesModelsContextMPropertiesAndRepositories_AndAddsThemToTheProject()
        {
            Assert.Equal(0, GetVaultModels(ConnectionString, true));

            string customer = Read("VaultModels/Customer.cs");
            Assert.Contains("namespace Sample.VaultModels", customer);
            Assert.Contains("[ClassAlias(\"CL.Customer\")]", customer);
            // The expected text uses Environment.NewLine, so it only matches when the generated
            // file uses the platform's line ending.
            Assert.Contains("[PropertyOption(PropertyOption.ObjectID)]" + Environment.NewLine + "        public int ObjectID { get; set; }", customer);
            Assert.Contains("[PropertyAlias(\"PD.Revenue\")]" + Environment.NewLine + "        public long Revenue { get; set; }", customer);
            foreach (string property in new[] { "string Email", "string Notes", "int Employees", "double DiscountRate", "DateTime Founded", "DateTime LastContact", "bool Active", "int Country", "List<int> Tags" })
            {
                Assert.Contains($"public {property} {{ get; set; }}", customer);
            }
            // These check that no InternalCode member and no Memo model are written.
            Assert.DoesNotContain("InternalCode", customer);
            // Nameortitle is expected in BaseModel rather than in Customer.
            Assert.Contains("[PropertyAlias(\"PD.NameOrTitle\")]" + Environment.NewLine + "        public string Nameortitle { get; set; }", Read("VaultModels/BaseModel.cs"));
            Assert.False(File.Exists(Path.Combine(projectPath, "VaultModels/Memo.cs")));

            string context = Read("VaultModels/SalesContext.cs");
            Assert.Contains("public SalesContext() : base(\"SalesContext\")", context);
            Assert.Contains("public MFilesSet<Customer> CustomerSet { get; set; }", context);
            Assert.Contains("public MFilesSet<Supplier> SupplierSet { get; set; }", context);
            Assert.Contains("public static MPropertyInfo Revenue = new MPropertyInfo(\"PD.Revenue\");", Read("VaultModels/MProperties.cs"));
            Assert.Contains("return _context.CustomerSet.GetByID(id);", Read("VaultRepositories/CustomerRepository.cs"));

            string[] files = { "VaultModels/BaseModel.cs", "VaultModels/Customer.cs", "VaultModels/Supplier.cs", "VaultModels/SalesContext.cs", "VaultModels/MProperties.cs",
                "VaultRepositories/BaseRepository.cs", "VaultRepositories/CustomerRepository.cs", "VaultRepositories/SupplierRepository.cs" };
            // Full paths are sorted on both sides, so the order of items in the project file does
            // not matter; all eight model and repository files must be listed.
            Assert.Equal(files.Select(x => Path.Combine(projectPath, x)).OrderBy(x => x), CompileItems().OrderBy(x => x));
        }

        [Fact]
        public void WithoutRepositories_WritesNone_AndRunAgainAddsNoSecondCompileItem()
        {
            Assert.Equal(0, GetVaultModels(ConnectionString, false));
            // The second run checks that running again writes no second Compile item for the same
            // file.
            Assert.Equal(0, GetVaultModels(ConnectionString, false));

            Assert.False(Directory.Exists(Path.Combine(projectPath, "VaultRepositories")));
            // Five items are the five VaultModels files; the Distinct count equal to the length
            // shows none is listed twice.
            Assert.Equal(5, CompileItems().Length);
            Assert.Equal(5, CompileItems().Distinct().Count());
        }

        [Fact]
        public void WithoutProjectPath_WritesIntoTheProjectOfTheCurrentLocation()
        {
            Assert.Equal(0, GetVaultModels(ConnectionString, false, false));

            Assert.Equal(5, CompileItems().Length);
            Assert.Contains("namespace Sample.VaultModels", Read("VaultModels/Customer.cs"));
        }

        [Fact]
        public void VaultGuidWithNoVault_ExitsWithAnError()
        {
            // A vault GUID with no vault must make the process exit non-zero.
            Assert.NotEqual(0, GetVaultModels("VaultGuid={00000000-0000-0000-0000-000000000000};AuthType=1", true));

            // A failed login must leave the project without a VaultModels folder.
            Assert.False(Directory.Exists(Path.Combine(projectPath, "VaultModels")));
        }
    }
}
