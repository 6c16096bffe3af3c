/*
 * Holds the shared text constants: folder names, file extensions, type names, schema and settings
 * names, and the configuration section and key for the Player's port.
 */
namespace FennoRix
{
    public class Constants
    {
        //Trigger file
        public const string TriggerFileName = "TA.Trigger.xml";
        
        /// <summary>
        /// The values are the display text, which differs from some names: MyDeployedTasks holds
        /// "My Deployed Tests", and MyTasks and MyProjects both hold "My Projects", so a comparison
        /// against one also matches the other.
        /// </summary>
        public const string MyDocs = "My Docs";
        public const string MyExes = "My Exes";
        public const string MyDeployedTasks = "My Deployed Tests";
        public const string MyReports = "My Reports";
        public const string MyScripts = "My Scripts";
        public const string MyTasks = "My Projects";
        public const string MyWorkflow = "My Workflow";
        public const string MyOrchestra = "My Lists";
        public const string MyProjects = "My Projects";
        public const string MyRunSuites = "My Run Suites";

        //extensions
        public const string EXT_TASKFILE = ".tamx";
        /// <summary>
        /// Each *_RES extension pairs with the extension above it and differs only in its last
        /// letter, x becoming r, as with .tamx and .tamr.
        /// </summary>
        public const string EXT_TASK_RES_FILE = ".tamr";
        public const string EXT_WORKFLOW = ".wkfx";
        public const string EXT_WORKFLOW_RES = ".wkfr";
        public const string EXT_REPORT = ".rtdx";
        public const string EXT_VISUAL_LOG = ".vlgx";
        public const string EXT_EXE = ".exe";
        public const string EXT_JAVA_SCRIPT = ".js";
        public const string EXT_VB_SCRIPT = ".vbs";
        public const string EXT_ORCHESTRAFILE = ".mtlx";
        public const string EXT_ORCHESTRA_RES_FILE = ".mtlr";
        public const string EXT_RUNSUITE = ".rnsx";
        public const string EXT_RUNSUITE_RES = ".rnsr";
        public const string EXT_TEST_LOG = ".tlgx";
        public const string EXT_RUNSUITE_LOG = ".rlgx";

        //runsuite
        public const string TYPE_RUNSUITE = "Run Suite";

        public const string TestEditor = "Test Editor";

        public const string SCHEMA_FILE_NAME = "SysLogSchema.xsd";

        /// <summary>
        /// A settings section name and a key within it, kept as plain text for lookups.
        /// </summary>
        public const string SMARTRecSection = "SMARTRecorder";
        public const string AllowIEAttributes = "allowieattributes";

        //Player configuration: the Player's port is read under this section and key
        public const string PORT = "Port";
        public const string MAX_PORT_RETRY = "MaxPortRetry";
    }
}
