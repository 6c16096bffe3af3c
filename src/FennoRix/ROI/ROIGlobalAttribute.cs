namespace FennoRix.ROI
{
    /// <summary>
    /// Return on investment constant.
    /// It stores the value of amount of time saving per unit.
    /// </summary>
    public enum ROIConstant {
        /// <summary>
        /// Time saved per use of each feature, in a unit this file does not state. Example: three
        /// runs of a task at ROIRunTask = 10 add up to 30.
        /// </summary>
        ROIRunTask = 10,
        ROIAppInt = 30,
        ROIFTP = 5,
        ROIDatabase = 5,
        ROIErrHandling = 5,
        ROILoopErrhand = 6,
        ROIMWC = 3,
        ROIMwcRConst = 2,
        ROIPrinter = 2,
        ROIRecordTask = 2,
        ROIService = 2,
        ROITerminalSer = 10,
        ROIWorkFlow = 10,
        ROIAutoLogin = 60,
        ROISchedule = 10,
        ROIHotKey = 6,
        ROIPassword = 10,
        ROITrigger = 60,
        ROIExe = 7,
        ROIRDM = 10,
        ROIDebugTime = 5,
        ROISnapPoint = 2,
        ROISnmp = 10,
        ROIKnowledgeCap = 20,
        ROITemplate = 15
    };

    /// <summary>
    /// Task status of ROI
    /// </summary>
    public enum TaskStatusEnum{
        /// <summary>
        /// Starts at 0 and counts up to ObjectRecorder = 11.
        /// </summary>
        Hotkey = 0,
        Password,
        Trigger,
        Schedule,
        Autologin,
        Play,
        Delete,
        Rename,
        CreateExe,
        DeployTask,
        Workflow,
        ObjectRecorder
    };

    /// <summary>
    /// ROI log xml file attributes
    /// </summary>
    public enum XMLROILogAttributesEnum
    {
        /// <summary>
        /// TaskName = 0 through TotalROI = 3.
        /// </summary>
        TaskName = 0,
        NoOfRun,
        LogDate,
        TotalROI
    }
}
