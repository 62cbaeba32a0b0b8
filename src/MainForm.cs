/*
 * Builds the main window from three parts: a shortcut list read from shortcuts.txt beside the
 * executable, a text box that takes typed commands in place of speech, and a label showing the
 * listening state. Enter passes the typed text and the list to CCmdOperation.doCommand, then reads
 * CCmdOperation.getListenState to refresh the label, so the command handler gets its shortcuts
 * from this list.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SoundControl
{
    /// <summary>
    /// 主窗口：快捷方式列表，代替语音识别的指令输入框，侦听状态
    /// </summary>
    class MainForm : Form
    {
        private ListView lvShortcuts = new ListView();
        private TextBox tbCommand = new TextBox();
        private Label lblState = new Label();

        public MainForm()
        {
            Text = "SoundControl";
            ClientSize = new Size(400, 300);
            lvShortcuts.Dock = DockStyle.Fill;
            lvShortcuts.View = View.Details;
            lvShortcuts.Columns.Add("指令", 120);
            lvShortcuts.Columns.Add("路径", 260);
            tbCommand.Dock = DockStyle.Top;
            tbCommand.KeyDown += tbCommand_KeyDown;
            lblState.Dock = DockStyle.Top;
            // Docked controls are laid out in reverse order of adding, so the label sits at the
            // very top, the text box below it, and the list fills the rest.
            Controls.Add(lvShortcuts);
            Controls.Add(tbCommand);
            Controls.Add(lblState);

            //读入exe旁边的快捷方式列表，每行：指令、制表符、路径
            string listPath = Path.Combine(Application.StartupPath, "shortcuts.txt");
            if (File.Exists(listPath))
            {
                foreach (string line in File.ReadAllLines(listPath))
                {
                    string[] fields = line.Split('\t');
                    // A line without exactly one tab, a blank line for instance, is skipped
                    // without notice.
                    if (fields.Length == 2)
                    {
                        lvShortcuts.Items.Add(new ListViewItem(fields));
                    }
                }
            }
            showListenState();
        }

        //回车把输入的指令交给指令处理
        private void tbCommand_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Stops the Enter press from being handled further by the text box.
                e.SuppressKeyPress = true;
                string cmd = tbCommand.Text;
                // The box is cleared before the command runs, so it is empty even when the command
                // closes the window.
                tbCommand.Clear();
                CCmdOperation.doCommand(cmd, lvShortcuts);
                showListenState();
                //Mono 下通知窗口会夺走焦点，交还输入框
                tbCommand.Focus();
            }
        }

        //显示语音侦听状态
        private void showListenState()
        {
            lblState.Text = CCmdOperation.getListenState() ? "状态：正在侦听" : "状态：已暂停";
        }
    }
}
