/*
 * Generates C# source files from an M-Files vault's metadata and registers them as Compile items
 * in an MSBuild project. Each Generate method builds the file text in a StringBuilder, deletes any
 * file already at the target path, writes the new text, and adds a Compile item unless one with
 * the same include string exists. GenerateClassFiles returns the sanitized names of the classes it
 * wrote, and GenerateContextFile and GenerateRepositoryFiles consume that list, so it has to run
 * before them. Only GenerateBaseClassFiles and GenerateBaseRepositoryFiles create their folders,
 * so each has to run before the other generators that write into the same folder. Type, property
 * and vault names pass through RemoveSpecialCharactersFromString, and an alias is the first
 * semicolon-separated segment of an object's semantic aliases. GetVault opens the vault that the
 * generators read from a connection string.
 */
using MFilesAPI;
using Microsoft.Build.Evaluation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VaultMapModule
{
    /// <summary>
    /// Holds only the cmdlet used for progress output; every generator receives the vault,
    /// namespace, project and target folder as arguments, so nothing about a vault is kept between
    /// calls.
    /// </summary>
    internal class FileGenerator
    {
        /// <summary>
        /// Receives every progress message through WriteObject; set once by the constructor and
        /// never reassigned.
        /// </summary>
        private VaultMapCmdlet _vaultMapCmdlet;

        /// <summary>
        /// One nesting level in the generated code: two copies indent members, and three indent
        /// statements inside member bodies.
        /// </summary>
        private const string indent = "    ";

        internal FileGenerator(VaultMapCmdlet vaultMapCmdlet)
        {
            _vaultMapCmdlet = vaultMapCmdlet;
        }

        /// <summary>
        /// Writes BaseModel.cs, the type every generated class derives from, with one property per
        /// aliased property definition whose ID is 0 through 101. It also creates the models
        /// folder, so it must run before GenerateClassFiles, GenerateContextFile and
        /// GenerateMPropertyFile, which write into that folder without creating it.
        /// </summary>
        internal void GenerateBaseClassFiles(Vault vault, string projectNamespace, string modelsFolderPath, Project currentProject)
        {
            WriteObject($"Build base class file");

            StringBuilder stringBuilder = new StringBuilder();

            // create usings
            stringBuilder.AppendLine($"using System;");
            stringBuilder.AppendLine($"using System.Collections.Generic;");
            stringBuilder.AppendLine($"using System.Linq;");
            stringBuilder.AppendLine($"using System.Text;");
            stringBuilder.AppendLine($"using System.Threading.Tasks;");
            stringBuilder.AppendLine($"using VaultMap.Attributes;");
            stringBuilder.AppendLine();

            stringBuilder.AppendLine($"namespace {projectNamespace}.VaultModels");
            stringBuilder.AppendLine($"{{");
            stringBuilder.AppendLine($"{indent}public class BaseModel");
            stringBuilder.AppendLine($"{indent}{{");

            // create default constructor
            stringBuilder.AppendLine($"{indent}{indent}public BaseModel()");
            stringBuilder.AppendLine($"{indent}{indent}{{");
            stringBuilder.AppendLine($"{indent}{indent}}}");
            stringBuilder.AppendLine();

            // process all possible properties
            for (int propertyDefID = 0; propertyDefID <= 101; propertyDefID++)
            {

                // Any exception while reading or emitting one ID is caught by the empty catch, and
                // that ID is left out while the loop moves on; an ID with no definition therefore
                // only costs the failed call.
                try
                {
                    PropertyDefAdmin propertyDefAdmin = vault.PropertyDefOperations.GetPropertyDefAdmin(propertyDefID);

                    string propertyName = RemoveSpecialCharactersFromString(propertyDefAdmin.PropertyDef.Name);
                    // Split always returns at least one element, so First cannot throw here: for
                    // "A;B" the alias is "A", and an empty alias string yields "", which the check
                    // below skips.
                    string propertyAlias = propertyDefAdmin.SemanticAliases.Value.Split(';').First();

                    string propertyDataType = GetPropertyDefinitionDataType(propertyDefAdmin.PropertyDef.DataType);

                    // Trim also catches aliases made only of spaces; such definitions get no
                    // member at all.
                    if (string.IsNullOrEmpty(propertyAlias.Trim()))
                        continue;

                    stringBuilder.AppendLine();
                    // The alias is written verbatim inside a string literal, while the member name
                    // is the sanitized display name, e.g. a definition named "Due Date" becomes
                    // DueDate.
                    stringBuilder.AppendLine($"{indent}{indent}[PropertyAlias(\"{propertyAlias}\")]");
                    stringBuilder.AppendLine($"{indent}{indent}public {propertyDataType} {propertyName} {{ get; set; }}");
                }
                catch
                {

                }
            }

            stringBuilder.AppendLine($"{indent}}}");
            stringBuilder.AppendLine($"}}");
            stringBuilder.AppendLine();

            WriteObject($"Create models folder on file system");
            // Creating the folder here is what lets the later generators write into
            // modelsFolderPath directly.
            if (!Directory.Exists(modelsFolderPath))
            {
                Directory.CreateDirectory(modelsFolderPath);
            }

            // Plain concatenation: the folder path must already end with a separator, e.g. Models\
            // gives Models\BaseModel.cs, while Models alone would give ModelsBaseModel.cs beside
            // the folder.
            string classPath = $"{modelsFolderPath}BaseModel.cs";
            // Each run replaces the file completely, so edits made to it by hand do not survive.
            if (File.Exists(classPath))
            {
                WriteObject($"Delete old class BaseModel file");
                File.Delete(classPath);
            }

            WriteObject($"Write class BaseModel to file system");
            File.WriteAllText(classPath, stringBuilder.ToString());

            WriteObject($"Add class BaseModel file to project");
            // A Compile item is added only if no existing Compile item has exactly this include
            // string; the comparison is ordinal on the unevaluated text, so an include that names
            // the same file by another path does not match. Only the in-memory Project is changed
            // here.
            if (!currentProject.GetItems("Compile").Any(x => x.UnevaluatedInclude == classPath))
            {
                currentProject.AddItem("Compile", classPath);
            }
        }

        /// <summary>
        /// Writes one partial class file per object class that has an alias and returns the
        /// sanitized names of the classes written, in the order the vault lists them. Classes
        /// without an alias are reported, skipped and left out of the list, so no context set or
        /// repository is generated for them.
        /// </summary>
        internal List<string> GenerateClassFiles(Vault vault, string projectNamespace, string modelsFolderPath, Project currentProject)
        {
            List<string> generatedClassNames = new List<string>();

            WriteObject("Get all classes");
            foreach (var item in vault.ClassOperations.GetAllObjectClassesAdmin())
            {
                // Two classes whose names sanitize to the same text share one file path, and the
                // later class's file replaces the earlier one.
                string className = RemoveSpecialCharactersFromString(item.Name);
                WriteObject($"Build class {className}");

                string classAlias = item.SemanticAliases.Value.Split(';').First();

                // create alias for class only if alias exist
                if (string.IsNullOrEmpty(classAlias.Trim()))
                {
                    WriteObject($"Class {className} is without alias");
                    continue;
                }

                // A new builder per class keeps each file's text separate.
                StringBuilder stringBuilder = new StringBuilder();

                // create usings
                stringBuilder.AppendLine($"using System;");
                stringBuilder.AppendLine($"using System.Collections.Generic;");
                stringBuilder.AppendLine($"using System.Linq;");
                stringBuilder.AppendLine($"using System.Text;");
                stringBuilder.AppendLine($"using System.Threading.Tasks;");
                stringBuilder.AppendLine($"using VaultMap.Attributes;");
                stringBuilder.AppendLine();

                stringBuilder.AppendLine($"namespace {projectNamespace}.VaultModels");
                stringBuilder.AppendLine($"{{");
                stringBuilder.AppendLine($"{indent}[ClassAlias(\"{classAlias}\")]");
                // Being partial, the class can receive more members from another file declaring
                // the same class; properties for IDs 0 to 101 come from BaseModel.
                stringBuilder.AppendLine($"{indent}public partial class {className} : BaseModel");
                stringBuilder.AppendLine($"{indent}{{");

                // create default constructor
                stringBuilder.AppendLine($"{indent}{indent}public {className}()");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                // add mandatory property 'ObjectID'
                stringBuilder.AppendLine($"{indent}{indent}[PropertyOption(PropertyOption.ObjectID)]");
                stringBuilder.AppendLine($"{indent}{indent}public int ObjectID {{ get; set; }}");

                // process all properties
                var propertyDefs = vault.ClassOperations.GetObjectClass(item.ID).AssociatedPropertyDefs;
                foreach (AssociatedPropertyDef itemProperty in propertyDefs)
                {
                    // alias on non User-defined properties does not exist
                    if (itemProperty.PropertyDef <= 101)
                        continue;

                    // Unlike the BaseModel loop there is no try/catch here, so a failure reading
                    // any definition stops the whole method, and files already written for earlier
                    // classes stay in place.
                    var propertyDefAdmin = vault.PropertyDefOperations.GetPropertyDefAdmin(itemProperty.PropertyDef);

                    string propertyName = RemoveSpecialCharactersFromString(propertyDefAdmin.PropertyDef.Name);

                    string propertyAlias = propertyDefAdmin.SemanticAliases.Value.Split(';').First();
                    string propertyDataType = GetPropertyDefinitionDataType(propertyDefAdmin.PropertyDef.DataType);

                    // create alias for property only if alias exist
                    if (string.IsNullOrEmpty(propertyAlias.Trim()))
                        continue;

                    // Each property block is preceded by a blank line, which also separates the
                    // first one from ObjectID.
                    stringBuilder.AppendLine();
                    stringBuilder.AppendLine($"{indent}{indent}[PropertyAlias(\"{propertyAlias}\")]");
                    stringBuilder.AppendLine($"{indent}{indent}public {propertyDataType} {propertyName} {{ get; set; }}");
                }

                stringBuilder.AppendLine($"{indent}}}");
                stringBuilder.AppendLine($"}}");
                stringBuilder.AppendLine();

                // Uses the same trailing-separator rule as BaseModel.cs, e.g. Models\ and class
                // Invoice give Models\Invoice.cs.
                string classPath = $"{modelsFolderPath}{className}.cs";
                if (File.Exists(classPath))
                {
                    WriteObject($"Delete old class {className} file");
                    File.Delete(classPath);
                }

                WriteObject($"Write class {className} to file system");
                File.WriteAllText(classPath, stringBuilder.ToString());

                WriteObject($"Add class {className} file to project");
                if (!currentProject.GetItems("Compile").Any(x => x.UnevaluatedInclude == classPath))
                {
                    currentProject.AddItem("Compile", classPath);
                }

                // Only classes whose file was actually written reach this list.
                generatedClassNames.Add(className);
            }

            return generatedClassNames;
        }

        /// <summary>
        /// Writes the context class, a MFilesContext subclass with one MFilesSet property per name
        /// in generatedClassNames. The list is used as given, so an empty list yields an empty
        /// constructor body and no sets. The class name has to match the one
        /// GenerateBaseRepositoryFiles derives, and it does because both sanitize vault.Name the
        /// same way.
        /// </summary>
        internal void GenerateContextFile(Vault vault, string projectNamespace, string modelsFolderPath, Project currentProject, List<string> generatedClassNames)
        {
            WriteObject($"Build context file");

            // E.g. a vault named "Sales Docs" gives SalesDocsContext as both the class name and
            // the file name.
            string vaultName = RemoveSpecialCharactersFromString(vault.Name);
            StringBuilder stringBuilder = new StringBuilder();

            // create usings
            stringBuilder.AppendLine($"using System;");
            stringBuilder.AppendLine($"using System.Collections.Generic;");
            stringBuilder.AppendLine($"using System.Linq;");
            stringBuilder.AppendLine($"using System.Text;");
            stringBuilder.AppendLine($"using System.Threading.Tasks;");
            stringBuilder.AppendLine($"using VaultMap;");
            stringBuilder.AppendLine();

            stringBuilder.AppendLine($"namespace {projectNamespace}.VaultModels");
            stringBuilder.AppendLine($"{{");
            // The generated file imports VaultMap, where MFilesContext and MFilesSet are expected
            // to be found.
            stringBuilder.AppendLine($"{indent}public class {vaultName}Context : MFilesContext");
            stringBuilder.AppendLine($"{indent}{{");

            // create constructor
            stringBuilder.AppendLine($"{indent}{indent}public {vaultName}Context() : base(\"{vaultName}Context\")");
            stringBuilder.AppendLine($"{indent}{indent}{{");

            // process all classes
            foreach (string item in generatedClassNames)
            {
                // Every set is assigned in the constructor, so no set property is null right after
                // construction; the property names match what the repository files read, e.g.
                // class Invoice gives InvoiceSet.
                stringBuilder.AppendLine($"{indent}{indent}{indent}{item}Set = new MFilesSet<{item}>();");
            }

            stringBuilder.AppendLine($"{indent}{indent}}}");
            stringBuilder.AppendLine();

            // process all classes
            foreach (string item in generatedClassNames)
            {
                // Declared after the constructor that fills it; member order in C# does not affect
                // this.
                stringBuilder.AppendLine($"{indent}{indent}public MFilesSet<{item}> {item}Set {{ get; set; }}");
                stringBuilder.AppendLine();
            }

            stringBuilder.AppendLine($"{indent}}}");
            stringBuilder.AppendLine($"}}");
            stringBuilder.AppendLine();

            // The file takes the context's class name, e.g. Models\SalesDocsContext.cs.
            string classPath = $"{modelsFolderPath}{vaultName}Context.cs";
            if (File.Exists(classPath))
            {
                WriteObject($"Delete old context file");
                File.Delete(classPath);
            }

            WriteObject($"Write context to file system");
            File.WriteAllText(classPath, stringBuilder.ToString());

            WriteObject($"Add class context file to project");
            if (!currentProject.GetItems("Compile").Any(x => x.UnevaluatedInclude == classPath))
            {
                currentProject.AddItem("Compile", classPath);
            }
        }

        /// <summary>
        /// Writes BaseRepository.cs, which holds a context instance and disposes it. It creates the
        /// repositories folder, so it must run before GenerateRepositoryFiles, which writes there
        /// without creating it.
        /// </summary>
        internal void GenerateBaseRepositoryFiles(Vault vault, string projectNamespace, Project currentProject, string repositoriesFolderPath)
        {
            WriteObject($"Build base repository file");

            // This has to produce the same text as in GenerateContextFile, because the generated
            // field and constructor refer to that context class by name.
            string vaultName = RemoveSpecialCharactersFromString(vault.Name);
            StringBuilder stringBuilder = new StringBuilder();

            // create usings
            stringBuilder.AppendLine($"using System;");
            stringBuilder.AppendLine($"using System.Collections.Generic;");
            stringBuilder.AppendLine($"using System.Linq;");
            stringBuilder.AppendLine($"using System.Text;");
            stringBuilder.AppendLine($"using System.Threading.Tasks;");
            stringBuilder.AppendLine($"using {projectNamespace}.VaultModels;");
            stringBuilder.AppendLine();

            stringBuilder.AppendLine($"namespace {projectNamespace}.VaultRepositories");
            stringBuilder.AppendLine($"{{");
            stringBuilder.AppendLine($"{indent}public class BaseRepository : IDisposable");
            stringBuilder.AppendLine($"{indent}{{");

            // create fields
            stringBuilder.AppendLine($"{indent}{indent}protected {vaultName}Context _context;");
            stringBuilder.AppendLine($"{indent}{indent}private bool _disposed = false;");

            // create constructors
            stringBuilder.AppendLine($"{indent}{indent}public BaseRepository() : this(new {vaultName}Context())");
            stringBuilder.AppendLine($"{indent}{indent}{{");
            stringBuilder.AppendLine($"{indent}{indent}}}");
            stringBuilder.AppendLine();

            stringBuilder.AppendLine($"{indent}{indent}public BaseRepository({vaultName}Context context)");
            stringBuilder.AppendLine($"{indent}{indent}{{");
            stringBuilder.AppendLine($"{indent}{indent}{indent}_context = context;");
            stringBuilder.AppendLine($"{indent}{indent}}}");
            stringBuilder.AppendLine();

            // create methods
            stringBuilder.AppendLine($"{indent}{indent}public void Dispose()");
            stringBuilder.AppendLine($"{indent}{indent}{{");
            // The generated Dispose disposes the context at most once: the _disposed flag makes
            // repeat calls do nothing more.
            stringBuilder.AppendLine($"{indent}{indent}{indent}if (!_disposed)");
            stringBuilder.AppendLine($"{indent}{indent}{indent}{{");
            stringBuilder.AppendLine($"{indent}{indent}{indent}{indent}_context.Dispose();");
            stringBuilder.AppendLine($"{indent}{indent}{indent}}}");
            stringBuilder.AppendLine($"{indent}{indent}{indent}_disposed = true;");
            stringBuilder.AppendLine($"{indent}{indent}{indent}GC.SuppressFinalize(this);");
            stringBuilder.AppendLine($"{indent}{indent}}}");
            stringBuilder.AppendLine();

            stringBuilder.AppendLine($"{indent}}}");
            stringBuilder.AppendLine($"}}");
            stringBuilder.AppendLine();

            WriteObject($"Create repository folder on file system");
            if (!Directory.Exists(repositoriesFolderPath))
            {
                Directory.CreateDirectory(repositoriesFolderPath);
            }

            // Joined to repositoriesFolderPath by plain concatenation, so that path also needs a
            // trailing separator.
            string classPath = $"{repositoriesFolderPath}BaseRepository.cs";
            if (File.Exists(classPath))
            {
                WriteObject($"Delete old class BaseRepository file");
                File.Delete(classPath);
            }

            WriteObject($"Write class BaseRepository to file system");
            File.WriteAllText(classPath, stringBuilder.ToString());

            WriteObject($"Add class BaseRepository file to project");
            if (!currentProject.GetItems("Compile").Any(x => x.UnevaluatedInclude == classPath))
            {
                currentProject.AddItem("Compile", classPath);
            }
        }

        /// <summary>
        /// Writes one Repository file per name, each a thin pass-through to the inherited _context.
        /// Add, Update and Delete call the context itself, while GetAll, GetByID and Search go
        /// through the class's set property declared in the context file, so both files must come
        /// from the same name list.
        /// </summary>
        internal void GenerateRepositoryFiles(Vault vault, string projectNamespace, Project currentProject, string repositoriesFolderPath, List<string> generatedClassNames)
        {
            WriteObject($"Build repository files");

            // process all classes
            foreach (string item in generatedClassNames)
            {
                // A new builder per repository keeps each file's text separate.
                StringBuilder stringBuilder = new StringBuilder();

                // create usings
                stringBuilder.AppendLine($"using System;");
                stringBuilder.AppendLine($"using System.Collections.Generic;");
                stringBuilder.AppendLine($"using System.Linq;");
                stringBuilder.AppendLine($"using System.Text;");
                stringBuilder.AppendLine($"using System.Threading.Tasks;");
                // The MFilesAPI using is needed only for the SearchConditions parameter of Search.
                stringBuilder.AppendLine($"using MFilesAPI;");
                stringBuilder.AppendLine($"using {projectNamespace}.VaultModels;");
                stringBuilder.AppendLine();

                stringBuilder.AppendLine($"namespace {projectNamespace}.VaultRepositories");
                stringBuilder.AppendLine($"{{");
                // Being partial, a repository can gain more queries from another file declaring
                // the same class.
                stringBuilder.AppendLine($"{indent}public partial class {item}Repository : BaseRepository");
                stringBuilder.AppendLine($"{indent}{{");

                // create constructor
                stringBuilder.AppendLine($"{indent}{indent}public {item}Repository()");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                // create add method
                stringBuilder.AppendLine($"{indent}{indent}public long Add({item} {item.ToLower()})");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                stringBuilder.AppendLine($"{indent}{indent}{indent}return _context.Add({item.ToLower()});");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                // create get all method
                stringBuilder.AppendLine($"{indent}{indent}public IEnumerable<{item}> GetAll()");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                // The set itself is returned, so the generated code compiles only if MFilesSet of
                // the class type is enumerable of that type.
                stringBuilder.AppendLine($"{indent}{indent}{indent}return _context.{item}Set;");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                // create get by id method
                stringBuilder.AppendLine($"{indent}{indent}public {item} GetByID(int id)");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                stringBuilder.AppendLine($"{indent}{indent}{indent}return _context.{item}Set.GetByID(id);");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                // create update method
                stringBuilder.AppendLine($"{indent}{indent}public void Update({item} {item.ToLower()})");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                stringBuilder.AppendLine($"{indent}{indent}{indent}_context.Update({item.ToLower()});");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                // create delete method
                stringBuilder.AppendLine($"{indent}{indent}public void Delete({item} {item.ToLower()})");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                stringBuilder.AppendLine($"{indent}{indent}{indent}_context.Delete({item.ToLower()});");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                // create search method
                stringBuilder.AppendLine($"{indent}{indent}public IEnumerable<{item}> Search(SearchConditions searchConditions)");
                stringBuilder.AppendLine($"{indent}{indent}{{");
                stringBuilder.AppendLine($"{indent}{indent}{indent}return _context.{item}Set.Search(searchConditions);");
                stringBuilder.AppendLine($"{indent}{indent}}}");
                stringBuilder.AppendLine();

                stringBuilder.AppendLine($"{indent}}}");
                stringBuilder.AppendLine($"}}");
                stringBuilder.AppendLine();

                // The file is named after the class, e.g. Repositories\ and Invoice give
                // Repositories\InvoiceRepository.cs.
                string classPath = $"{repositoriesFolderPath}{item}Repository.cs";
                if (File.Exists(classPath))
                {
                    WriteObject($"Delete old class {item}Repository file");
                    File.Delete(classPath);
                }

                WriteObject($"Write class {item}Repository to file system");
                File.WriteAllText(classPath, stringBuilder.ToString());

                WriteObject($"Add class {item}Repository file to project");
                if (!currentProject.GetItems("Compile").Any(x => x.UnevaluatedInclude == classPath))
                {
                    currentProject.AddItem("Compile", classPath);
                }
            }
        }

        /// <summary>
        /// Writes MProperties.cs, a static class with one MPropertyInfo field per aliased property
        /// definition, built from its alias. Unlike the model generators it walks every definition
        /// returned by GetPropertyDefsAdmin with no ID limit, so definitions in the 0 to 101 range
        /// appear here as well.
        /// </summary>
        internal void GenerateMPropertyFile(Vault vault, string projectNamespace, string modelsFolderPath, Project currentProject)
        {
            WriteObject($"Build MProperty file");

            StringBuilder stringBuilder = new StringBuilder();

            // create usings
            stringBuilder.AppendLine($"using System;");
            stringBuilder.AppendLine($"using System.Collections.Generic;");
            stringBuilder.AppendLine($"using System.Linq;");
            stringBuilder.AppendLine($"using System.Text;");
            stringBuilder.AppendLine($"using System.Threading.Tasks;");
            stringBuilder.AppendLine($"using VaultMap.Helpers;");
            stringBuilder.AppendLine();

            stringBuilder.AppendLine($"namespace {projectNamespace}.VaultModels");
            stringBuilder.AppendLine($"{{");
            stringBuilder.AppendLine($"{indent}public static class MProperties");
            stringBuilder.AppendLine($"{indent}{{");

            WriteObject("Get all properties");
            foreach (PropertyDefAdmin propertyDefAdmin in vault.PropertyDefOperations.GetPropertyDefsAdmin())
            {
                string propertyName = RemoveSpecialCharactersFromString(propertyDefAdmin.PropertyDef.Name);

                string propertyAlias = propertyDefAdmin.SemanticAliases.Value.Split(';').First();

                // create alias for property only if alias exist
                if (string.IsNullOrEmpty(propertyAlias.Trim()))
                {
                    // The unsanitized display name is reported here, which makes it easier to find
                    // in the vault.
                    WriteObject($"Property definition {propertyDefAdmin.PropertyDef.Name} is without alias");
                    continue;
                }

                // E.g. a definition named "Due Date" with aliases "A;B" gives a field named
                // DueDate built with "A".
                stringBuilder.AppendLine($"{indent}{indent}public static MPropertyInfo {propertyName} = new MPropertyInfo(\"{propertyAlias}\");");
                stringBuilder.AppendLine();
            }

            stringBuilder.AppendLine($"{indent}}}");
            stringBuilder.AppendLine($"}}");
            stringBuilder.AppendLine();

            // Placed in the models folder, which GenerateBaseClassFiles creates.
            string classPath = $"{modelsFolderPath}MProperties.cs";
            if (File.Exists(classPath))
            {
                WriteObject($"Delete old class MProperties file");
                File.Delete(classPath);
            }

            WriteObject($"Write class MProperties to file system");
            File.WriteAllText(classPath, stringBuilder.ToString());

            WriteObject($"Add class MProperties file to project");
            if (!currentProject.GetItems("Compile").Any(x => x.UnevaluatedInclude == classPath))
            {
                currentProject.AddItem("Compile", classPath);
            }
        }

        /// <summary>
        /// Maps a vault data type to the C# type name used in the generated property declarations.
        /// Lookups become a single int and multi-select lookups a List&lt;int&gt;, and date, time
        /// and timestamp all become DateTime. Any type not listed keeps the initial "string".
        /// </summary>
        private string GetPropertyDefinitionDataType(MFDataType mfDataType)
        {
            string result = "string";

            switch (mfDataType)
            {
                case MFDataType.MFDatatypeText:
                case MFDataType.MFDatatypeMultiLineText:
                    result = "string";
                    break;

                case MFDataType.MFDatatypeInteger:
                case MFDataType.MFDatatypeLookup:
                    result = "int";
                    break;

                case MFDataType.MFDatatypeFloating:
                    result = "double";
                    break;

                case MFDataType.MFDatatypeDate:
                case MFDataType.MFDatatypeTime:
                case MFDataType.MFDatatypeTimestamp:
                    result = "DateTime";
                    break;

                case MFDataType.MFDatatypeBoolean:
                    result = "bool";
                    break;

                case MFDataType.MFDatatypeMultiSelectLookup:
                    result = "List<int>";
                    break;

                case MFDataType.MFDatatypeInteger64:
                    result = "long";
                    break;

                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Parses a semicolon-separated Key=Value string, connects to the server and returns the
        /// vault opened administratively by its GUID. VaultGuid and AuthType are required: First
        /// throws InvalidOperationException if either is missing, and Convert.ToInt32 throws
        /// FormatException if AuthType is not an integer. Every other key defaults to an empty
        /// string.
        /// </summary>
        internal Vault GetVault(string connectionString)
        {
            // The server application is made the way SystemVault makes it.
            MFilesServerApplication vaultApplication = new MFilesServerApplication();

            // Keys are matched case-sensitively with StartsWith and without trimming, so " Port="
            // with a leading space is not found; a value cannot contain ';' because that character
            // separates the parts.
            var connectionStringParts = connectionString.Split(';').ToList();
            string vaultGuid = connectionStringParts.Where(x => x.StartsWith("VaultGuid=")).First().Replace("VaultGuid=", string.Empty);
            // The integer is cast straight to MFAuthType, so any number is accepted at this point.
            MFAuthType authType = (MFAuthType)Convert.ToInt32(connectionStringParts.Where(x => x.StartsWith("AuthType=")).First().Replace("AuthType=", string.Empty));

            string userName = string.Empty;
            // If a key appears more than once, its first occurrence is used.
            string userNameValue = connectionStringParts.Where(x => x.StartsWith("UserName=")).FirstOrDefault();
            if (!string.IsNullOrEmpty(userNameValue))
                userName = userNameValue.Replace("UserName=", string.Empty);

            string password = string.Empty;
            string passwordValue = connectionStringParts.Where(x => x.StartsWith("Password=")).FirstOrDefault();
            if (!string.IsNullOrEmpty(passwordValue))
                password = passwordValue.Replace("Password=", string.Empty);

            string domain = string.Empty;
            string domainValue = connectionStringParts.Where(x => x.StartsWith("Domain=")).FirstOrDefault();
            if (!string.IsNullOrEmpty(domainValue))
                domain = domainValue.Replace("Domain=", string.Empty);

            string protocol = string.Empty;
            string protocolValue = connectionStringParts.Where(x => x.StartsWith("Protocol=")).FirstOrDefault();
            if (!string.IsNullOrEmpty(protocolValue))
                protocol = protocolValue.Replace("Protocol=", string.Empty);

            string address = string.Empty;
            string addressValue = connectionStringParts.Where(x => x.StartsWith("Address=")).FirstOrDefault();
            if (!string.IsNullOrEmpty(addressValue))
                address = addressValue.Replace("Address=", string.Empty);

            string port = string.Empty;
            string portValue = connectionStringParts.Where(x => x.StartsWith("Port=")).FirstOrDefault();
            if (!string.IsNullOrEmpty(portValue))
                port = portValue.Replace("Port=", string.Empty);

            // Keys that are absent reach Connect as empty strings; the last two arguments are
            // always the same.
            vaultApplication.Connect(authType, userName, password, domain, protocol, address, port, "", false);

            return vaultApplication.LogInToVaultAdministrative(vaultGuid);
        }

        /// <summary>
        /// Keeps only ASCII letters, digits and underscores, dropping spaces, punctuation and
        /// non-ASCII letters: "Sales Docs-2" gives "SalesDocs2" and "Größe" gives "Gre". An empty
        /// input, or one where every character is dropped, yields ""; a null input throws when the
        /// loop enumerates it.
        /// </summary>
        internal string RemoveSpecialCharactersFromString(string inputString)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (char c in inputString)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Forwards progress text to the owning cmdlet's WriteObject, so every message goes out
        /// through that cmdlet.
        /// </summary>
        private void WriteObject(object objectToWrite)
        {
            _vaultMapCmdlet.WriteObject(objectToWrite);
        }

    }
}
