/*
 * Writes ROI records through ROILogClass into ROILog.xml in the working folder and reads them back
 * with XPath. The tests cover repeated plays, a name with a quote, the monthly report, rename,
 * delete, the settings value and reset. They also check that the SL player writes nothing.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using FennoRix.ROI;
using Xunit;

namespace FennoRix.Tests
{
    public class RoiTests : WorkingFolder
    {
        /// <summary>
        /// Every record carries an ROI of 10; newName matters only for a Rename status.
        /// </summary>
        static void Write(string task, TaskStatusEnum status, string newName = null)
        {
            TaskROIProperty property = new TaskROIProperty();
            property.taskName = task;
            property.renameTaskName = newName;
            property.taskStatus = status;
            property.taskRoi = 10;
            new ROILogClass(property).WriteToRoiLogFile();
        }

        /// <summary>
        /// Loads the file afresh on each call. Records must sit under ROILog/Tasks, never as Task
        /// elements directly under the root.
        /// </summary>
        XmlNodeList Tasks()
        {
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(Folder, "ROILog.xml"));
            Assert.Empty(document.SelectNodes("ROILog/Task"));
            return document.SelectNodes("ROILog/Tasks/Task");
        }

        [Fact]
        public void ATaskPlayedTwiceIsOneRecordWithAGrowingTotalAndAMonthlyReport()
        {
            // A quote in the name, as a file name may have, must not keep the record from being found.
            Write("Bob's invoice", TaskStatusEnum.Play);
            // The total after one play must be positive and must grow after the second play.
            double first = Convert.ToDouble(Tasks()[0].Attributes["TotalROI"].Value);
            Write("Bob's invoice", TaskStatusEnum.Play);

            XmlNodeList tasks = Tasks();
            Assert.Equal(1, tasks.Count);
            Assert.Equal("Bob's invoice", tasks[0].Attributes["Name"].Value);
            Assert.Equal("2", tasks[0].Attributes["NumberOfExecution"].Value);
            double total = Convert.ToDouble(tasks[0].Attributes["TotalROI"].Value);
            Assert.True(total > first && first > 0);

            DataTable report = new ROILogClass().GetROIReportData();
            Assert.Equal(1, report.Rows.Count);
            // The report groups by month: one row dated the first day of the current month, with
            // an Roi equal to the task total to 6 decimal places.
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), report.Rows[0]["Date"]);
            Assert.Equal(total, (double)report.Rows[0]["Roi"], 6);
        }

        [Fact]
        public void AReportTooShortForItsClosingTagIsNotLeftOpen()
        {
            string report = Path.Combine(Folder, "ROIReportLog.xml");
            // Starts from an empty report file, too short to hold a closing tag.
            File.WriteAllText(report, "");

            Write("Invoice", TaskStatusEnum.Play);

            Assert.Equal("1", Tasks()[0].Attributes["NumberOfExecution"].Value);
            // Opening with FileShare.None succeeds only if the write left no handle open on the
            // report.
            File.Open(report, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void RenameMovesTheRecordAndDeleteRemovesIt()
        {
            Write("Old", TaskStatusEnum.Play);
            Write("Other", TaskStatusEnum.Play);

            // Renaming keeps the record's place before "Other" and keeps its execution count of 1.
            Write("Old", TaskStatusEnum.Rename, "New");
            Assert.Equal(new[] { "New", "Other" }, new[] { Tasks()[0].Attributes["Name"].Value, Tasks()[1].Attributes["Name"].Value });
            Assert.Equal("1", Tasks()[0].Attributes["NumberOfExecution"].Value);

            Write("New", TaskStatusEnum.Delete);
            Assert.Equal(1, Tasks().Count);
            Assert.Equal("Other", Tasks()[0].Attributes["Name"].Value);
        }

        [Fact]
        public void SettingsValueReadsBackAndResetClearsEverything()
        {
            ROILogClass roi = new ROILogClass();
            roi.SetROIValueToSettings("12.5");
            Assert.Equal("12.5", roi.GetROIValueFromSettings());
            Write("Invoice", TaskStatusEnum.Play);
            Assert.True(File.Exists(Path.Combine(Folder, "ROIReportLog.xml")));

            // ResetROI is expected to delete both log files and clear the stored settings value to
            // an empty string.
            roi.ResetROI();

            Assert.False(File.Exists(Path.Combine(Folder, "ROILog.xml")));
            Assert.False(File.Exists(Path.Combine(Folder, "ROIReportLog.xml")));
            Assert.Equal("", roi.GetROIValueFromSettings());
        }

        [Fact]
        public void NothingIsWrittenForTheSLPlayer()
        {
            // PlayerType is static, so it is set back to its default in finally to keep other
            // tests unaffected.
            Routines.PlayerType = RunTimeType.SL;
            try
            {
                Write("Invoice", TaskStatusEnum.Play);
            }
            finally
            {
                Routines.PlayerType = default(RunTimeType);
            }
            Assert.False(File.Exists(Path.Combine(Folder, "ROILog.xml")));
        }
    }
}
