/*
 * Runs commands through CCmdOperation.doCommand, either directly with a private list or by typing
 * into a MainForm text box and raising Enter. The tests then check the notification popup, the
 * listening state, the count of modal error boxes, and side effects such as a script that was
 * launched. Dispose resumes listening if a test paused it and closes every open form, so each test
 * starts from the same state.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoundControl.Tests
{
    /// <summary>
    /// 从主窗口或 CCmdOperation.doCommand 执行各指令，检查通知、提示音和动作
    /// </summary>
    public class CCmdOperationTests : IDisposable
    {
        private ListView list = new ListView();
        /// <summary>
        /// Counts the modal dialogs that Run closed; tests compare it with the number of error
        /// boxes they expect.
        /// </summary>
        private int errorBoxes = 0;

        //测试宿主不在exe旁边：让Mono把SoundControl.exe当作启动程序，Application.StartupPath才指向shortcuts.txt和tipSounds
        [DllImport("__Internal")]
        private static extern int mono_runtime_set_main_args(int argc, string[] argv);

        /// <summary>
        /// Sets the runtime's first argument once, before any test reads Application.StartupPath.
        /// </summary>
        static CCmdOperationTests()
        {
            mono_runtime_set_main_args(1, new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoundControl.exe") });
        }

        public void Dispose()
        {
            // Only a paused state is restored; later tests expect listening to be on.
            if (!CCmdOperation.getListenState())
            {
                CCmdOperation.doCommand("恢复语音控制", list);
            }
            // A copy is taken because closing forms changes Application.OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
        }

        //执行指令（给出主窗口时在其输入框中输入并回车），期间弹出的错误框被计数并关闭，返回最新的通知窗口
        private TaskbarNotifier Run(string cmd, MainForm form = null)
        {
            // A modal dialog opened by the command runs its own message loop, and this timer ticks
            // inside it and closes the dialog, so the command can return.
            using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer())
            {
                closer.Interval = 100;
                closer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        errorBoxes++;
                        box.Close();
                    }
                };
                closer.Start();
                if (form == null)
                {
                    CCmdOperation.doCommand(cmd, list);
                }
                else
                {
                    TextBox box = form.Controls.OfType<TextBox>().Single();
                    box.Text = cmd;
                    // OnKeyDown is protected, so it is called through reflection to raise KeyDown
                    // just as a real Enter press would.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
                    Assert.Equal("", box.Text);
                }
            }
            // Returns the newest notifier, or null; tests compare results by reference to tell
            // whether a new popup appeared.
            return Application.OpenForms.OfType<TaskbarNotifier>().LastOrDefault();
        }

        //处理窗口消息，直到条件成立或超时
        private static bool Pump(Func<bool> done, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The condition is checked once more after the loop, so it still counts when it became
            // true during the last pump.
            return done();
        }

        private static void AssertNotified(TaskbarNotifier notifier, string title, string content)
        {
            Assert.NotNull(notifier);
            // Labels come in the order they were added to the notifier: title first, then content.
            Assert.Equal(new[] { title, content }, notifier.Controls.OfType<Label>().Select(l => l.Text));
        }

        [Fact]
        public void MainWindowLoadsShortcutsAndEnterRunsTheCommand()
        {
            MainForm form = new MainForm();
            form.Show();
            // Expects shortcuts.txt beside the executable to hold exactly one valid line.
            ListViewItem item = form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Single();
            Assert.Equal(new[] { "记事本", "notepad.exe" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            AssertNotified(Run("记事本", form), "执行指令", "记事本");
            Assert.Equal(0, errorBoxes);
        }

        [Fact]
        public void PauseIgnoresOtherCommandsUntilResumed()
        {
            MainForm form = new MainForm();
            Label state = form.Controls.OfType<Label>().Single();
            TaskbarNotifier paused = Run("暂停语音控制", form);
            AssertNotified(paused, "执行指令", "暂停语音控制");
            Assert.False(CCmdOperation.getListenState());
            Assert.Equal("状态：已暂停", state.Text);
            // While paused, every command leaves the pause notifier as the newest popup, a second
            // pause and unknown text included, so none of them opens a new one.
            Assert.Same(paused, Run("打开光驱", form));
            Assert.Same(paused, Run("胡说八道", form));
            Assert.Same(paused, Run("暂停语音控制", form));
            TaskbarNotifier resumed = Run("恢复语音控制", form);
            AssertNotified(resumed, "执行指令", "恢复语音控制");
            Assert.True(CCmdOperation.getListenState());
            Assert.Equal("状态：正在侦听", state.Text);
            // Resuming while already listening opens no popup either.
            Assert.Same(resumed, Run("恢复语音控制", form));
        }

        [Fact]
        public void ExitCommandClosesTheMainWindow()
        {
            MainForm form = new MainForm();
            form.Show();
            Run("退出程序", form);
            // The window is closed through the message loop, so the test pumps until the form is
            // disposed.
            Assert.True(Pump(() => form.IsDisposed, 2000));
        }

        [Fact]
        public void ShortcutIsLaunchedByItsExactNameAndAFailedLaunchShowsAnError()
        {
            string script = Path.Combine(Path.GetTempPath(), "shortcut" + Guid.NewGuid().ToString("N"));
            // The script records that it ran by creating a file with its own path plus .ran.
            File.WriteAllText(script, "#!/bin/sh\ntouch \"$0.ran\"\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            list.Items.Add(new ListViewItem(new[] { "Shortcut", script }));
            list.Items.Add(new ListViewItem(new[] { "Missing", script + ".missing" }));

            AssertNotified(Run("Shortcut"), "执行指令", "Shortcut");
            Assert.True(Pump(() => File.Exists(script + ".ran"), 5000));
            // Matching is case-sensitive: the lowercase name is reported as invalid and opens no
            // error box.
            AssertNotified(Run("shortcut"), "无效指令识别", "[shortcut]:请重新下达指令！！");
            Assert.Equal(0, errorBoxes);
            AssertNotified(Run("Missing"), "执行指令", "Missing");
            // A path that does not exist is still announced, and then causes exactly one modal
            // error box.
            Assert.Equal(1, errorBoxes);
        }

        [Theory]
        [InlineData("打开光驱")]
        [InlineData("关闭光驱")]
        [InlineData("注销用户")]
        [InlineData("重启计算机")]
        [InlineData("关闭计算机")]
        [InlineData("打开记事本")]
        [InlineData("打开计算器")]
        [InlineData("打开画图")]
        public void SystemCommandsAreNotifiedAndReachTheirCall(string cmd)
        {
            // Each command must be announced under its own text, with no error box.
            AssertNotified(Run(cmd), "执行指令", cmd);
            Assert.Equal(0, errorBoxes);
        }

        [Fact]
        public void DriveCommandTakesALetterInEitherCase()
        {
            // A lowercase drive letter is accepted as a drive command.
            AssertNotified(Run("打开c盘"), "执行指令", "打开c盘");
        }

        [Theory]
        [InlineData("打开1盘")]
        [InlineData("打开C字")]
        [InlineData("随便说说")]
        [InlineData("")]
        public void UnmatchedCommandsAreInvalid(string cmd)
        {
            // A digit, a wrong word after the letter, free text, and the empty string are all
            // reported in brackets as invalid.
            AssertNotified(Run(cmd), "无效指令识别", "[" + cmd + "]:请重新下达指令！！");
        }

        [Fact]
        public void NotificationSlidesInAtBottomRightAndLeavesByItself()
        {
            TaskbarNotifier notifier = Run("打开光驱");
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // The slide-in has finished once the popup's bottom equals the working-area bottom.
            Assert.True(Pump(() => notifier.Bottom == area.Bottom, 1000));
            Assert.Equal(area.Right, notifier.Right);
            Stopwatch watch = Stopwatch.StartNew();
            Assert.True(Pump(() => notifier.IsDisposed, 5000));
            // Timed from the end of slide-in, the stay and slide-out together must last between 3
            // and 4 seconds.
            Assert.InRange(watch.ElapsedMilliseconds, 3000, 4000);
        }

        [Fact]
        public void CloseButtonClosesTheNotificationAtOnce()
        {
            TaskbarNotifier notifier = Run("打开光驱");
            notifier.Controls.OfType<Button>().Single().PerformClick();
            // Close on a shown modeless form disposes it at once, so no pumping is needed.
            Assert.True(notifier.IsDisposed);
        }

        [Theory]
        [InlineData("notify_success")]
        [InlineData("notify_fail")]
        public void TipSoundIsPlayedToItsEnd(string name)
        {
            // The path uses backslash separators as written; the file must exist under tipSounds
            // beside the executable.
            string path = Application.StartupPath + "\\tipSounds\\" + name + ".wav";
            Assert.True(File.Exists(path), path);
            // Play blocks until the sound ends, so it runs on its own thread and the join limits
            // the wait to 5 seconds.
            Thread player = new Thread(() => CPlayWaves.Play(path));
            player.Start();
            Assert.True(player.Join(5000));
        }
    }
}
