/*
 * Defines the numeric codes that classify system log entries: main and sub categories, property
 * kinds, run outcomes, XML entry names and log types. Most enums start at an explicit value
 * instead of zero.
 */
namespace FennoRix.SystemLog
{
    /// <summary>
    /// Contains LogMailer sub types.
    /// </summary>
    public enum SysLogSubCat
    {
        Create = 1,
        Run,
        Modify,
        Delete,
        Rename,
        Properties,
        Toexe,
        /// <summary>
        /// Schedule codes restart at 61, so SchModify is 62 and SchDelete 63, apart from the task
        /// codes 1 to 7.
        /// </summary>
        SchCreate = 61,
        SchModify,
        SchDelete,
        /// <summary>
        /// Trigger codes start at 71, which makes TriDisable 75.
        /// </summary>
        TriCreate = 71,
        TriModify,
        TriDelete,
        TriEnable,
        TriDisable
    }

    /// <summary>
    /// Contains SysLogMainCat.
    /// </summary>
    public enum SysLogMainCat
    {
        Task = 1,
        Workflow,
        Report,
        Exe,
        Script,
        Run_Suite,
        AppConfig,
        Folder,
        File,
        Other
    }

    /// <summary>
    /// Contains LogMailer Properties types.
    /// </summary>
    public enum PropertiesEnum
    {
        Priority = 1,
        RepeatType,
        RepeatTime,
        RepeatDoNot,
        RepeatUntil,
        RepeatInterval,
        RepeatOnError,
        RunOtherWind,
        RunSpeed,
        EmailNotify,
        EmailAddress,
        Hotkey,
        Description,
        PlayModeType
    }

    /// <summary>
    /// Run Test Status.
    /// </summary>
    public enum RunStatus
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no named status.
        /// </summary>
        Failed = 1,
        Completed,
        Checkpoint_Fail,
        Suite_Test_Fail,
        Suite_Test_Complete,
        Suite_Test_Checkpoint_Fail,
        Suite_Test_Not_Run,
        Suite_Test_Disabled
    }

    /// <summary>
    /// Run Test Status in Run Suite
    /// </summary>
    public enum RunSuiteTestStatus
    {
        /// <summary>
        /// Values 4 to 8 equal the RunStatus members Suite_Test_Fail through Suite_Test_Disabled in
        /// the same order.
        /// </summary>
        Failed = 4,
        Completed,
        Checkpoint_Fail,
        Not_Run,
        Disabled
    }

    /// <summary>
    /// The entries of the system log XML file.
    /// </summary>
    public enum LogEntires
    {
        /// <summary>
        /// Starts at 1, so ID is 2 and SNM is 9.
        /// </summary>
        TYP = 1,
        ID,
        NAM,
        RPATH,
        DT,
        TIM,
        STA,
        DESC,
        SNM
    }
    /// <summary>
    /// The types of system log.
    /// </summary>
    public enum SystemLogType
    {
        /// <summary>
        /// All is zero and the rest run in sequence up to Other = 27. They are plain codes, not bit
        /// flags, so OR-ing two of them gives another member rather than a combination.
        /// </summary>
        All = 0x00,
        Test_Creation = 0x01,
        Test_Run = 0x02,
        Test_Run_From_Runsuite = 0x03,
        Test_Run_Only = 0x04,
        Test_Modification = 0x05,
        Test_Deleted = 0x06,
        WorkFlow_Creation = 0x07,
        Workflow_Run = 0x08,
        Workflow_Modification = 0x09,
        Workflow_Deleted = 10,
        Run_Suite_Creation = 11,
        Run_Suite_Run = 12,
        Run_Suite_Modification = 13,
        Run_Suite_Deleted = 14,
        Report_Creation = 15,
        Report_Run = 16,
        Report_Modification = 17,
        Report_Deleted = 18,
        Test_To_Exe = 19,
        Schedule = 20,
        Trigger = 21,
        Test_Properties = 22,
        App_Configuration = 23,
        File = 24,
        Folder = 25,
        Script = 26,
        Other = 27
    }
}
