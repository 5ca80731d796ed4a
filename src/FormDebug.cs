/*
 * Shows the project path and one row per global list with its current Count, all read from Globals
 * when the window is first shown and again on each Refresh click; nothing is cached between reads,
 * so the figures are a snapshot of the moment they were read.
 */
using System;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// The test command's window: the open project and how many records each of the project's
    /// in-memory lists holds, read again on Refresh.
    /// </summary>
    public partial class FormDebug : Form
    {
        public FormDebug()
        {
            InitializeComponent();
        }

        private void FormDebug_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            FillList();
        }

        private void FillList()
        {
            edtProjectPath.Text = Globals.project_path;
            // Redraw is suspended while the rows are rebuilt, and the finally block resumes it
            // even if reading a list throws.
            lvLists.BeginUpdate();
            try
            {
                // Clearing first makes a refresh replace the rows instead of appending a second
                // set.
                lvLists.Items.Clear();
                AddRow("Чертежи проекта", Globals.DwgList.Count);
                AddRow("УГО", Globals.UgoList.Count);
                AddRow("Диапазоны УГО", Globals.RangeUgoList.Count);
                AddRow("Линии", Globals.LineList.Count);
                AddRow("Стояки", Globals.RiserList.Count);
                AddRow("Узлы", Globals.UnitList.Count);
                AddRow("Разрывы", Globals.BreakList.Count);
                AddRow("Коробки", Globals.BoxList.Count);
                AddRow("Секции (этажи)", Globals.SectionList.Count);
                AddRow("Зоны", Globals.AreaList.Count);
                AddRow("Контейнеры", Globals.ContainerList.Count);
                AddRow("Выноски", Globals.Leaders.Count);
                AddRow("ЗКПС", Globals.ZKPSList.Count);
            }
            finally
            {
                lvLists.EndUpdate();
            }
        }

        /// <summary>
        /// The name fills the first column and the count, as text, fills the second.
        /// </summary>
        private void AddRow(string name, int count)
        {
            ListViewItem item = new ListViewItem(name);
            item.SubItems.Add(count.ToString());
            lvLists.Items.Add(item);
        }

        private void BtnRefresh_Click(object sender, EventArgs e)
        {
            FillList();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FormDebug_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Escape before the focused control does.
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
