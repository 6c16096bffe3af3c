/*
 * Keeps a per-task ROI record in an XML detail file and a running ROI history in a separate report
 * file, both in the application folder. WriteToRoiLogFile is the entry point: it makes sure the
 * detail file exists, then either adds a new Task element or updates the matching ones, and
 * UpdatedTaskDetails turns the task's status into an ROI amount through
 * CalculateCapacityAbove50Automations and CalculateOtherCapacity. Each positive amount is also
 * appended to the report file, which GetROIReportData reads back as a cumulative total per month.
 * ResetROI deletes both files and writes 0 to the ROIValue setting.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using FennoRix.Configuration;


namespace FennoRix.ROI
{
    /// <summary>
    /// TaskROIProperty for Task ROI Calculation Purpose
    /// </summary>
    public struct TaskROIProperty
    {
        /// <summary>
        /// Compared with the first attribute (Name) of each Task element to find this task's
        /// record.
        /// </summary>
        public string taskName;
        /// <summary>
        /// Read only for the Rename status, where it replaces the Name attribute.
        /// </summary>
        public string renameTaskName;
        /// <summary>
        /// Chooses the branch taken in UpdatedTaskDetails and in
        /// CalculateCapacityAbove50Automations.
        /// </summary>
        public TaskStatusEnum taskStatus;
        /// <summary>
        /// Base ROI amount for one event; the Play branch can double it in place on every sixth
        /// play.
        /// </summary>
        public double taskRoi;
    }

    /// <summary>
    /// ROI Log class for storing execution functionality Details
    /// </summary>
    public class ROILogClass
    {
        #region Internal Members

        const string _roiDetailFileName = @"ROILog.xml";
        const string _roiReportFileName = @"ROIReportLog.xml";

        /// <summary>
        /// Full paths built in the constructors by joining the application path with the two file
        /// names above.
        /// </summary>
        string _roiDetailFile;
        string _roiReportFile;
        /// <summary>
        /// Month stamp written into LastExecution and into each report entry; for month 7 it is
        /// "7/01/" followed by the four-digit year.
        /// </summary>
        string _roiLogMonth;

        /// <summary>
        /// Private copy of the caller's struct, so doubling taskRoi here does not change the
        /// caller's value.
        /// </summary>
        TaskROIProperty _roiTaskLog;

        bool _isINsert;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves _roiTaskLog at its default, with a null name, which is enough for the report,
        /// settings and reset methods.
        /// </summary>
        public ROILogClass()
        {
            _roiDetailFile = Path.Combine(JavaAPI.GetApplicationPath(), _roiDetailFileName);
            _roiReportFile = Path.Combine(JavaAPI.GetApplicationPath(), _roiReportFileName);
            // GetRoiReportTable splits this on '/' and reads it back as month, day, year, so the
            // order must stay month first.
            _roiLogMonth = string.Format(@"{0}/01/{1}", DateTime.Today.Month, DateTime.Today.Year);
        }

        public ROILogClass(TaskROIProperty roiTaskLog)
        {
            _roiDetailFile = Path.Combine(JavaAPI.GetApplicationPath(), _roiDetailFileName);
            _roiReportFile = Path.Combine(JavaAPI.GetApplicationPath(), _roiReportFileName);
            _roiLogMonth = string.Format(@"{0}/01/{1}", DateTime.Today.Month, DateTime.Today.Year);
            _roiTaskLog = roiTaskLog;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Function to Write ROI Log in ROI XML File.
        /// </summary>

        public void WriteToRoiLogFile()
        {
            try
            {
                // Logging runs only when PlayerType equals the default RunTimeType value; any
                // other player type skips it.
                if (Routines.PlayerType != default(RunTimeType))
                    return;

                // FileExists creates the file when it is missing and returns true on both paths,
                // so this branch is always taken.
                if (FileExists())
                {
                    // Existing tasks are updated in place; unknown names get a new Task element
                    // with zeroed counters.
                    if (IsTaskExistInFile())
                        UpdateTaskDetails();
                    else
                        WriteTask();
                }
            }
            catch (Exception)
            {
                //do nothing;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Check task is exist in file or not.
        /// </summary>
        /// <returns></returns>
        private bool IsTaskExistInFile()
        {
            // Loaded outside the try, so a missing or malformed file throws out to
            // WriteToRoiLogFile, which swallows it.
            XmlDocument doc = new XmlDocument();
            doc.Load(_roiDetailFile);
            try
            {
                // Every task is selected and the loop below compares the name, so a name with a
                // quote cannot break the query.
                XmlNodeList nodeTask = doc.SelectNodes(@"ROILog/Tasks/Task");
                if (nodeTask.Count > 0)
                {
                    foreach (XmlNode item in nodeTask)
                    {
                        // Name is the first attribute because WriteTask appends it first and
                        // Rename only changes its value.
                        if (item.Attributes[0].Value == _roiTaskLog.taskName)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        private void WriteTask()
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                _isINsert = true;
                doc.Load(_roiDetailFile);
                // Tasks are kept under ROILog/Tasks, where FileExists made room for them and the
                // lookups search.
                XmlNode node = doc.SelectSingleNode(@"/ROILog/Tasks");
                XmlNode newTask = doc.CreateElement(@"Task");
                XmlAttribute taskName = doc.CreateAttribute(@"Name");
                taskName.Value = _roiTaskLog.taskName;
                XmlAttribute lastExecution = doc.CreateAttribute(@"LastExecution");
                lastExecution.Value = _roiLogMonth;
                XmlAttribute numberOfExecution = doc.CreateAttribute(@"NumberOfExecution");
                // Starting at 0 means the first Play update raises the count to 1, which triggers
                // the first-time bonus.
                numberOfExecution.Value = @"0";
                XmlAttribute totalROI = doc.CreateAttribute(@"TotalROI");
                totalROI.Value = @"0";
                newTask.Attributes.Append(taskName);
                newTask.Attributes.Append(lastExecution);
                newTask.Attributes.Append(numberOfExecution);
                newTask.Attributes.Append(totalROI);
                // Applied before the element is attached, so for Delete node.ParentNode is null
                // and the call throws; the catch then skips the save.
                newTask = UpdatedTaskDetails(newTask);
                node.AppendChild(newTask);
                doc.Save(_roiDetailFile);
            }
            catch (Exception)
            {
                //do nothing
            }
        }
        /// <summary>
        /// Update task record in xml file.
        /// </summary>
        private void UpdateTaskDetails()
        {
            XmlDocument doc = new XmlDocument();
            // Loaded outside the try, so a missing or malformed file throws out of this method and
            // is swallowed by WriteToRoiLogFile; the save runs only when the update completes, so a
            // half-updated record is not kept.
            doc.Load(_roiDetailFile);
            try
            {
                // Every task is selected and the loop below compares the name, so a name with a
                // quote cannot break the query.
                XmlNodeList nodeTask = doc.SelectNodes(@"ROILog/Tasks/Task");
                if (nodeTask != null && nodeTask.Count > 0)
                {
                    foreach (XmlNode item in nodeTask)
                    {
                        // Every Task with a matching name is updated, not just the first one.
                        if (item.Attributes[0].Value == _roiTaskLog.taskName)
                        {
                            UpdatedTaskDetails(item);
                        }
                    }
                }
                // Runs after the loop even if no name matched, which rewrites the file unchanged.
                doc.Save(_roiDetailFile);
            }
            catch (Exception)
            {
                //do nothing for now.
            }
        }
        /// <summary>
        /// Updatd task record element object.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private XmlNode UpdatedTaskDetails(XmlNode node)
        {
            // Stays 0 for Delete, Rename and unlisted statuses, so the second switch adds nothing
            // for them.
            double roi = 0;
            bool isFirstTime = false;
            switch (_roiTaskLog.taskStatus)
            {
                case TaskStatusEnum.Hotkey:
                case TaskStatusEnum.Password:
                case TaskStatusEnum.Trigger:
                case TaskStatusEnum.Schedule:
                case TaskStatusEnum.Autologin:
                case TaskStatusEnum.CreateExe:
                case TaskStatusEnum.DeployTask:
                case TaskStatusEnum.Workflow:
                case TaskStatusEnum.ObjectRecorder:
                    // Only a first guess; the shared second switch adds whatever roi holds when it
                    // runs.
                    roi += _roiTaskLog.taskRoi;
                    break;
                case TaskStatusEnum.Play:
                    int numberOfTaskPlay;
                    isFirstTime = false;
                    // Play keeps its own counter in NumberOfExecution; the other statuses never
                    // change it.
                    numberOfTaskPlay = Convert.ToInt32(node.Attributes[@"NumberOfExecution"].Value);
                    numberOfTaskPlay = numberOfTaskPlay + 1;
                    roi = _roiTaskLog.taskRoi;
                    if (numberOfTaskPlay == 1)
                    {
                        isFirstTime = true;
                    }
                    // On plays 6, 12, 18 and so on, taskRoi is doubled before the capacity
                    // calculation reads it, and stays doubled in this instance.
                    if (numberOfTaskPlay % 6 == 0)
                    {
                        roi = roi * 2;
                        _roiTaskLog.taskRoi = roi;
                    }
                    node.Attributes[@"NumberOfExecution"].Value = numberOfTaskPlay.ToString();

                    // Replaces the raw roi with the scaled value; the doubled taskRoi matters only
                    // through this call.
                    roi = CalculateCapacityAbove50Automations(isFirstTime);

                    break;

                case TaskStatusEnum.Delete:
                    // The record is removed, and the second switch has no Delete case, so no
                    // report entry is written.
                    node.ParentNode.RemoveChild(node);
                    break;
                case TaskStatusEnum.Rename:
                    node.Attributes[@"Name"].Value = _roiTaskLog.renameTaskName;
                    break;
            }
            switch (_roiTaskLog.taskStatus)
            {
                case TaskStatusEnum.Hotkey:
                case TaskStatusEnum.Password:
                case TaskStatusEnum.Trigger:
                case TaskStatusEnum.Schedule:
                case TaskStatusEnum.Autologin:
                case TaskStatusEnum.Play:
                case TaskStatusEnum.CreateExe:
                case TaskStatusEnum.DeployTask:
                case TaskStatusEnum.Workflow:
                case TaskStatusEnum.ObjectRecorder:
                    try
                    {
                        // Every listed status stamps the current month, even when roi is 0.
                        node.Attributes[@"LastExecution"].Value = _roiLogMonth;
                        if (roi > 0)
                        {
                            // Only positive amounts are added to the report file; TotalROI below
                            // is still increased by roi.
                            SerializeAggregateRoi(roi);
                        }
                        double taskRoi = Convert.ToDouble(node.Attributes["TotalROI"].Value) + roi;
                        node.Attributes[@"TotalROI"].Value = taskRoi.ToString();
                    }
                    catch (OverflowException)
                    {
                        // If parsing or adding TotalROI overflows, the stored total is capped at
                        // the text 999.
                        node.Attributes["TotalROI"].Value = @"999";
                    }
                    break;
            }
            return node;
        }
        /// <summary>
        /// Calculatation Capacity above 50 Automations.
        /// </summary>
        /// <param name="isFirstTime"></param>
        /// <returns></returns>
        private double CalculateCapacityAbove50Automations(bool isFirstTime)
        {
            // Multiplier read from the settings, "1" when missing; used only by the Play branch.
            double roiManual = Convert.ToDouble(AAConfiguration.GetValue(AAComponents.Main, GeneralSection.GENERAL_SECTION, @"ROIManual", @"1"));
            double roiPlay = 0;
            switch (_roiTaskLog.taskStatus)
            {
                case TaskStatusEnum.DeployTask:
                    // DeployTask scales taskRoi by the ROIRunTask constant instead of using it as
                    // given.
                    roiPlay += _roiTaskLog.taskRoi * Convert.ToDouble(ROIConstant.ROIRunTask);
                    break;
                case TaskStatusEnum.Hotkey:
                case TaskStatusEnum.Password:
                case TaskStatusEnum.Trigger:
                case TaskStatusEnum.Schedule:
                case TaskStatusEnum.Autologin:
                case TaskStatusEnum.CreateExe:
                case TaskStatusEnum.Workflow:
                case TaskStatusEnum.ObjectRecorder:
                    roiPlay += _roiTaskLog.taskRoi;
                    break;
                case TaskStatusEnum.Play:
                    roiPlay += _roiTaskLog.taskRoi;
                    // Adds a tier bonus; with taskRoi 5 the tier is 15, giving 20, plus
                    // ROIKnowledgeCap on the first play.
                    roiPlay = roiPlay + CalculateOtherCapacity(roiPlay);
                    if (isFirstTime)
                    {
                        roiPlay = roiPlay + Convert.ToDouble(ROIConstant.ROIKnowledgeCap);
                    }
                    // Divides by 60, multiplies by ROIManual and rounds to 2 places; 20 with
                    // ROIManual 1 gives 0.33.
                    roiPlay = Math.Round(((roiPlay / 60) * roiManual), 2);
                    break;
            }
            return roiPlay;
        }
        /// <summary>
        /// Calculation Other Capacity.
        /// </summary>
        /// <param name="roiPlay"></param>
        /// <returns></returns>
        private double CalculateOtherCapacity(double roiPlay)
        {
            // Convert.ToInt32 rounds to the nearest whole number, with halves going to the even
            // one, so 10.5 becomes 10 and falls in the first tier.
            int roi = 0, num = Convert.ToInt32(roiPlay);

            // Lower tiers up to 80; zero or negative values match none and give 0.
            if (num >= 1 && num <= 10)
                roi = 15;
            else if (num >= 11 && num <= 20)
                roi = 30;
            else if (num >= 21 && num <= 40)
                roi = 60;
            else if (num >= 41 && num <= 60)
                roi = 80;
            else if (num > 60 && num <= 80)
                roi = 120;
            // A separate if chain; values of 80 or less match none of it and keep the result
            // above, while 81 and up get a higher tier plus ROIFTP, so 150 gives 180 plus ROIFTP.
            if (num >= 81 && num <= 100)
                roi = 150 + Convert.ToInt32(ROIConstant.ROIFTP);
            else if (num >= 101 && num <= 200)
                roi = 180 + Convert.ToInt32(ROIConstant.ROIFTP);
            else if (num >= 201 && num <= 300)
                roi = 240 + Convert.ToInt32(ROIConstant.ROIFTP);
            else if (num > 300)
                roi = 300 + Convert.ToInt32(ROIConstant.ROIFTP);

            return roi;
        }

        /// <summary>
        /// Check the file ROILog.xml is exist or not.
        /// If not, it will create.
        /// </summary>
        /// <returns></returns>
        private bool FileExists()
        {
            // An existing file is used as it is, without checking that it has the ROILog/Tasks
            // shape.
            if (File.Exists(_roiDetailFile))
                return true;
            XmlDocument doc = new XmlDocument();
            XmlDeclaration decl = doc.CreateXmlDeclaration(@"1.0", @"UTF-8", null);
            doc.AppendChild(decl);
            XmlElement node = doc.CreateElement(@"ROILog");
            XmlElement createTask = doc.CreateElement(@"Tasks");
            // The placeholder text sits beside the Task elements later appended under Tasks.
            createTask.InnerText = @"This XML file holds all ROI Tasks details";
            node.AppendChild(createTask);
            doc.AppendChild(node);
            doc.Save(_roiDetailFile);
            return true;
        }

        private bool CreateReportFile()
        {
            // Creates or truncates the report file to the empty root element, the shape
            // SerializeAggregateRoi expects on first use: it writes before the closing tag.
            FileStream reportFileCreate = File.Create(_roiReportFile);

            // No XML declaration is written, so SerializeAggregateRoi's step back from the end
            // lands exactly on this closing tag.
            Byte[] reportRoot = new UTF8Encoding(true).GetBytes(@"<TimeReturnOn></TimeReturnOn>");
            reportFileCreate.Write(reportRoot, 0, reportRoot.Length);

            reportFileCreate.Close();
            return true;
        }

        /// <summary>
        /// Serialize Aggreate Roi.
        /// </summary>
        /// <param name="roi"></param>
        private void SerializeAggregateRoi(double roi)
        {
            try
            {
                // The report file is created lazily, on the first positive roi after a reset or
                // install.
                if (!File.Exists(_roiReportFile))
                    CreateReportFile();
                // OpenWrite does not truncate; the seek below overwrites the closing tag and the
                // new entry plus a fresh closing tag extends the file.
                // Closed by the using block also when the seek or a write throws.
                using (FileStream roiReportFileWrite = File.OpenWrite(_roiReportFile))
                {
                    Byte[] reportFileEnd = new UTF8Encoding(true).GetBytes(@"</TimeReturnOn>");

                    // Moves back over the closing tag, so the entry goes inside the root element.
                    roiReportFileWrite.Seek(-reportFileEnd.Length, SeekOrigin.End);

                    // One self-closing roi element with the month stamp and the amount.
                    Byte[] generateRoi = ConvertXmlToByte(roi);

                    roiReportFileWrite.Write(generateRoi, 0, generateRoi.Length);
                    roiReportFileWrite.Write(reportFileEnd, 0, reportFileEnd.Length);

                    roiReportFileWrite.Flush();
                    roiReportFileWrite.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Convert XML to Byte Array
        /// </summary>
        /// <param name="roi"></param>
        /// <returns></returns>
        private byte[] ConvertXmlToByte(double roi)
        {
            // Date comes first and value second, which GetRoiReportTable reads as attributes 0 and
            // 1.
            string reportDetail = string.Format(@"<roi date='{0}' value='{1}'/>", _roiLogMonth, roi);
            // GetBytes never emits the byte-order mark, so only the element text is written.
            return new UTF8Encoding(true).GetBytes(reportDetail);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Get ROI Report Data in DataTable format.
        /// </summary>
        /// <returns></returns>
        public DataTable GetROIReportData()
        {
            // Null when the report file is missing, empty or unreadable, and then the result is
            // null too.
            DataTable roiReportTable = GetRoiReportTable();

            DataTable roiAggregateReport = new DataTable("Roi");
            try
            {
                if (roiReportTable != null)
                {
                    // Entries from the same month are summed and the months are sorted in date
                    // order.
                    var roiData = from a in roiReportTable.AsEnumerable()
                                  group a by a["Date"] into grp
                                  orderby grp.Key
                                  select new
                                  {
                                      Fetchdt = grp.Key,
                                      FetchSum = grp.Sum(x => x.Field<double>("Roi")),
                                  };
                    roiAggregateReport.Columns.Add("Date", typeof(DateTime));
                    roiAggregateReport.Columns.Add("Roi", typeof(double));
                    double roiSum = 0;
                    // Each row holds the running total up to that month; months with 0.5 and 0.25
                    // and then 1.0 give rows of 0.75 and 1.75.
                    foreach (var dataRow in roiData)
                    {
                        double temp = roiSum;

                        try
                        {
                            roiSum += dataRow.FetchSum;
                            roiAggregateReport.Rows.Add(Convert.ToDateTime(dataRow.Fetchdt), roiSum);
                        }
                        catch (OverflowException)
                        {

                            if (temp <= Double.MaxValue)
                                roiSum = temp;
                            else
                                roiSum = 999;

                        }

                    }

                }
            }
            catch (Exception)
            {

            }
            // Callers get null instead of an empty table when there is nothing to show.
            if (roiAggregateReport.Rows.Count > 0)
                return roiAggregateReport;
            return null;
        }

        private DataTable GetRoiReportTable()
        {
            XmlDocument doc = new XmlDocument();
            DataTable roiTable = new DataTable(@"Roi");
            try
            {
                if (File.Exists(_roiReportFile))
                {
                    doc.Load(_roiReportFile);
                    // Reads only the roi elements directly under the root, in file order.
                    XmlNodeList nodeRoi = doc.SelectNodes(@"TimeReturnOn/roi");
                    roiTable.Columns.Add(@"Date", typeof(DateTime));
                    roiTable.Columns.Add(@"Roi", typeof(double));
                    if (nodeRoi.Count > 0)
                    {
                        foreach (XmlNode item in nodeRoi)
                        {
                            // The month stamp splits into month, day and year, which DateTime
                            // takes in the order year, month, day.
                            string[] myDateTime = item.Attributes[0].Value.Split('/');
                            roiTable.Rows.Add(new DateTime(Convert.ToInt32(myDateTime[2]), Convert.ToInt32(myDateTime[0]), Convert.ToInt32(myDateTime[1])), Convert.ToDouble(item.Attributes[1].Value));
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
            // A parse failure partway through keeps the rows already added.
            if (roiTable.Rows.Count > 0)
                return roiTable;
            return null;
        }



        /// <summary>
        /// Write Final Roi to Settings file.
        /// </summary>
        /// <param name="finalRoi"></param>
        public void SetROIValueToSettings(string finalRoi)
        {
            // Stores the text as given, with no check that it is a number.
            AAConfiguration.SetValue(AAComponents.Main, GeneralSection.GENERAL_SECTION, @"ROIValue", finalRoi);
        }
        /// <summary>
        /// Get ROI Value From Settings File.
        /// </summary>
        /// <returns></returns>
        public string GetROIValueFromSettings()
        {
            string finalRoi = AAConfiguration.GetValue(AAComponents.Main, GeneralSection.GENERAL_SECTION, @"ROIValue", @"0");
            // The stored "0", which is also the default, reads back as empty, so a reset shows no
            // value.
            if (finalRoi == @"0")
                return string.Empty;
            return finalRoi;
        }
        /// <summary>
        /// Delete Report and Roi File. it means reset all settings
        /// </summary>
        public void ResetROI()
        {
            // Both files are deleted; the next WriteToRoiLogFile recreates the detail file, and
            // the next positive roi recreates the report file.
            if (File.Exists(_roiDetailFile))
            {
                FileInfo roiLog = new FileInfo(_roiDetailFile);
                roiLog.Delete();
            }
            if (File.Exists(_roiReportFile))
            {
                FileInfo roiReport = new FileInfo(_roiReportFile);
                roiReport.Delete();
            }

            // Writes "0" so that GetROIValueFromSettings returns empty after the reset.
            SetROIValueToSettings(@"0");
        }

        #endregion
    }
}
