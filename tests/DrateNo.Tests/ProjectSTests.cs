/*
 * Covers project records: a project with its cost lines, tasks and feedback saved and read back,
 * and the status path from open through completion and acceptance to closing. It also covers
 * voiding a project along with its tasks, and the lock on finished tasks and feedback. NewProject
 * and NewTask each insert one record and fail the test at once if the insert is refused.
 */
using System;
using System.Linq;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class ProjectSTests
    {
        private static ProjectS NewProject()
        {
            var project = new ProjectS { Name = "机房布线", CorSId = 1, OrderNO = "XM0001", OrderDateTime = DateTime.Now };
            // The single line gives the project a total of 120, which the read-back sums.
            project.ProductSList.Add(new ProductSInProjectS { ProductSId = -1, _Sum = 120 });
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.Insert());
            return project;
        }

        private static ScheduleInProjectS NewTask(ProjectS project, string name)
        {
            var task = new ScheduleInProjectS { ProjectSId = project.Id, ScheduleId = 1, OperatorerSId = "1", Name = name };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, task.Insert());
            return task;
        }

        [Fact]
        public void ProjectWithTaskAndFeedbackIsSavedAndReadBack()
        {
            TestDb.Open();
            var project = NewProject();
            NewTask(project, "布线");
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new FeedbackInProjectS { ProjectSId = project.Id, OperatorerSId = "1", Name = "网络不通" }.Insert());

            // These three statuses select the projects still in progress; a project closed as 已结项
            // drops out, as the posting test shows.
            var back = ProjectS.GetList(ProjectS.EnumEnable.正常开启, ProjectS.EnumEnable.已完工, ProjectS.EnumEnable.已验收).Single();
            Assert.Equal(120, back.ProductSList.Sum(p => p._Sum));
            Assert.Equal("布线", ScheduleInProjectS.GetList().Single(t => t.ProjectSId == project.Id).Name);
            Assert.Equal("网络不通", FeedbackInProjectS.GetList().Single(f => f.ProjectSId == project.Id).Name);
        }

        [Fact]
        public void PostedProjectCannotBeEdited()
        {
            TestDb.Open();
            var project = NewProject();
            // The statuses are stepped through one at a time up to 已结项, after which editing is
            // refused as posted.
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.UpdateTo(ProjectS.EnumEnable.已完工));
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.UpdateTo(ProjectS.EnumEnable.已验收));
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.UpdateTo(ProjectS.EnumEnable.已结项));
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, project.Update());
            Assert.Empty(ProjectS.GetList(ProjectS.EnumEnable.正常开启, ProjectS.EnumEnable.已完工, ProjectS.EnumEnable.已验收));
        }

        [Fact]
        public void VoidedProjectVoidsItsOpenTasks()
        {
            TestDb.Open();
            var project = NewProject();
            NewTask(project, "布线");
            // The second task is finished before the void, so the test can check that the void
            // skips it.
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, NewTask(project, "验线").UpdateTo(ScheduleInProjectS.EnumEnable.完成));

            // Voiding marks the open task 作废 and leaves the finished one as 完成.
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.ZuoFei());
            // A voided project returns the voided-record status, not the posted one.
            Assert.Equal(DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改, project.Update());
            var tasks = ScheduleInProjectS.GetList();
            Assert.Equal(ScheduleInProjectS.EnumEnable.作废, tasks.Single(t => t.Name == "布线").Enable);
            Assert.Equal(ScheduleInProjectS.EnumEnable.完成, tasks.Single(t => t.Name == "验线").Enable);
        }

        [Fact]
        public void FinishedTaskOrFeedbackCannotBeEdited()
        {
            TestDb.Open();
            var project = NewProject();
            var task = NewTask(project, "布线");
            // A second copy of the same task, read before it is changed.
            var stale = ScheduleInProjectS.GetList().Single();
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, task.UpdateTo(ScheduleInProjectS.EnumEnable.完成));
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, task.Update());
            // The stale copy still holds the row as it was before UpdateTo, so its save is refused
            // as changed by another user.
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据, stale.Update());

            var feedback = new FeedbackInProjectS { ProjectSId = project.Id, OperatorerSId = "1", Name = "网络不通" };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, feedback.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, feedback.UpdateTo(FeedbackInProjectS.EnumEnable.完成));
            // Feedback follows the same rule: once 完成, editing is refused.
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, feedback.Update());
        }
    }
}
