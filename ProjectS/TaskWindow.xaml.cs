/*
 * Edits one task or one feedback item in a single window. The Init overload that is called decides
 * which of task and feedback is non-null, and Save and the complete button check task first to
 * pick the type. Both overloads end in Fill, which loads the project list, the first operator and
 * the name, and enables the buttons only for open items. Save copies the controls back and inserts
 * or updates. Done closes on success or shows the failure.
 */
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace ProjectS
{
    /// <summary>
    /// 项目的任务（ScheduleInProjectS）或问题反馈（FeedbackInProjectS）：新建、修改、完成。
    /// 反馈没有阶段与起止日期，这几项隐藏。
    /// </summary>
    public partial class TaskWindow : Window
    {
        private ScheduleInProjectS task;
        private FeedbackInProjectS feedback;

        public TaskWindow()
        {
            InitializeComponent();
            // Both combos display Name and use Id as value, so SelectedValue matches the long ids
            // set in Init and read in Save.
            comboBoxProject.DisplayMemberPath = comboBoxSchedule.DisplayMemberPath = "Name";
            comboBoxProject.SelectedValuePath = comboBoxSchedule.SelectedValuePath = "Id";
            userSelect1.Init(UserS.EnumFlag.操作员, UserS.EnumFlag.系统管理用户);
            buttonSave.Click += (ss, ee) => Save();
            // Completes whichever item Init set. The button is enabled only for a saved, open
            // item.
            buttonWanCheng.Click += (ss, ee) => Done(task != null ? task.UpdateTo(ScheduleInProjectS.EnumEnable.完成) : feedback.UpdateTo(FeedbackInProjectS.EnumEnable.完成));
        }

        public void Init(ScheduleInProjectS task)
        {
            this.task = task;
            comboBoxSchedule.ItemsSource = ELLADOR.Data.Table.UniqueS.GetList(ELLADOR.Data.Table.UniqueS.EnumFlag.任务阶段名称, ELLADOR.Data.Table.UniqueS.EnumEnable.普通);
            // Preselects the task's stage by id. A stage missing from the normal-status list
            // leaves nothing selected.
            comboBoxSchedule.SelectedValue = task.ScheduleId;
            datePickerStart.SelectedDate = task.StartDateTime;
            datePickerEnd.SelectedDate = task.EndDateTime;
            Fill(task.Id, task.ProjectSId, task.OperatorerSId, task.Name, task.Enable == ScheduleInProjectS.EnumEnable.正常);
        }

        public void Init(FeedbackInProjectS feedback)
        {
            this.feedback = feedback;
            Title = "问题反馈";
            labelName.Content = "问题:";
            // Feedback has no stage or dates, so those controls are hidden, and the feedback
            // branch of Save never reads them.
            labelSchedule.Visibility = comboBoxSchedule.Visibility = labelDate.Visibility = panelDate.Visibility = Visibility.Collapsed;
            Fill(feedback.Id, feedback.ProjectSId, feedback.OperatorerSId, feedback.Name, feedback.Enable == FeedbackInProjectS.EnumEnable.正常);
        }

        private void Fill(long id, long projectSId, string operatorerSId, string name, bool open)
        {
            // 新任务只挂在未完工的项目上（项目完工后不能再添加任务）
            comboBoxProject.ItemsSource = id == -1
                ? ELLADOR.Data.Table.ProjectS.GetList(ELLADOR.Data.Table.ProjectS.EnumEnable.正常开启, ELLADOR.Data.Table.ProjectS.EnumEnable.已完工)
                : ELLADOR.Data.Table.ProjectS.GetList();
            // If the project is not in the loaded list, nothing is selected and Save stores -1.
            comboBoxProject.SelectedValue = projectSId;
            long userId;
            // Only the first id of a comma-separated list is shown. For example, "12,15" selects
            // user 12, and a non-numeric or empty first part gives -1.
            userSelect1.SelectedObjectId = long.TryParse(operatorerSId.Split(',')[0], out userId) ? userId : -1;
            textBoxName.Text = name;
            // Closed items are read-only here. Completion also needs a saved item, since new ones
            // have Id -1.
            buttonSave.IsEnabled = open;
            buttonWanCheng.IsEnabled = open && id != -1;
        }

        private void Save()
        {
            // SelectedValue is boxed, so the type test guards the unbox, and nothing selected
            // gives -1.
            long projectSId = comboBoxProject.SelectedValue is long ? (long)comboBoxProject.SelectedValue : -1;
            // Only a single operator id is stored, so any further ids in an old comma list are
            // dropped on save.
            string operatorerSId = userSelect1.SelectedObjectId == -1 ? string.Empty : userSelect1.SelectedObjectId.ToString();
            if (task != null)
            {
                task.ProjectSId = projectSId;
                task.OperatorerSId = operatorerSId;
                task.Name = textBoxName.Text.Trim();
                task.ScheduleId = comboBoxSchedule.SelectedValue is long ? (long)comboBoxSchedule.SelectedValue : -1;
                task.StartDateTime = datePickerStart.SelectedDate;
                task.EndDateTime = datePickerEnd.SelectedDate;
                // Id -1 means the item is not stored yet, so it is inserted. Otherwise it is
                // updated.
                Done(task.Id == -1 ? task.Insert() : task.Update());
            }
            else
            {
                feedback.ProjectSId = projectSId;
                feedback.OperatorerSId = operatorerSId;
                feedback.Name = textBoxName.Text.Trim();
                Done(feedback.Id == -1 ? feedback.Insert() : feedback.Update());
            }
        }

        private void Done(DataTableS.EnumDatabaseStatus result)
        {
            // On failure the window stays open with the entered values.
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else MessageWindow.Show(result.ToString());
        }
    }
}
