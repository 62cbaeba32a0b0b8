/*
 * Dispatches recognized voice command text to actions: pausing or resuming listening, opening a
 * drive in Explorer, opening or closing the CD tray through winmm's MCI, exiting the program,
 * logging off, restarting or shutting down, starting Notepad, Calculator or Paint, or else
 * starting the target listed beside a matching ListView entry. doCommand picks the action and,
 * before acting, calls taskBarNotify, which starts a background thread to play a success or
 * failure sound and then shows a taskbar popup. The static bListenSwitch is shared state: while it
 * is false, only the resume command is acted on. Tplay holds the most recently started sound
 * thread, which the sound methods read.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using SoundControl.Properties;

namespace SoundControl
{
    /// <summary>
    /// All members are static, so the listening switch and the sound thread reference are shared by
    /// every caller in the process.
    /// </summary>
    class CCmdOperation
    {
        //创建播放器与其交互
        [DllImport("winmm.dll")]
        public static extern int mciSendString(string lpstrCommand, string lpstrReturnString, ushort uReturnLength, IntPtr HwndCallback);

        //控制命令是否启动开关
        private static bool bListenSwitch = true;

        //创建线程任务
        private static Thread Tplay = null;

        #region OBJECT METHODS
        /// <summary>
        /// 获取语音侦听状态
        /// </summary>
        /// <returns>true or false</returns>
        public static bool getListenState()
        {
            // Reflects the last pause or resume command that doCommand acted on; it starts as
            // true.
            return bListenSwitch;
        }

        /// <summary>
        /// 执行指令
        /// </summary>
        /// <param name="cmd">待执行的指令</param>
        /// <param name="lv">传入应用listview控件，以便启动应用程序</param>
        public static void doCommand(string cmd, ListView lv)
        {
            //初始化指令状态
            bool cmdFlag = false;

            //暂停语音控制标识
            if (cmd == "暂停语音控制")
            {
                //只有开启控制的情况下才执行命令
                if (bListenSwitch == true)
                {
                    //暂停语音控制
                    bListenSwitch = false;
                    //通知有效指令
                    taskBarNotify("执行指令", cmd, true);
                    //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                    Application.DoEvents();
                }
            }
            //恢复语音控制标识
            else if (cmd == "恢复语音控制")
            {
                //只有关闭控制的情况下才执行命令
                if (bListenSwitch == false)
                {
                    //开启语音控制
                    bListenSwitch = true;
                    //通知有效指令
                    taskBarNotify("执行指令", cmd, true);
                    //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                    Application.DoEvents();
                }
            }
            else
            {
                //只有开启控制的情况下才执行命令
                if (bListenSwitch == true)
                {
                    // Reached only while listening is on. The drive check below and the if chain
                    // after it are separate, so a four-character command is tested by both; for
                    // example "打开光驱" passes the length test, but its last character is not '盘', so
                    // it is left to the chain, where it matches the CD tray branch.
                    string method_string;

                    //打开启动盘标识
                    if (cmd.Length == 4)
                    {
                        // Trace "打开D盘": method_string is "打开", HarddiskLetter is "D", END_CHAR is
                        // '盘', and the letter lies in A–Z, so Explorer is started on "D:\".
                        method_string = cmd.Substring(0, 2);
                        string HarddiskLetter = cmd.Substring(2, 1);
                        char END_CHAR = (cmd.Substring(3, 1)).ToCharArray()[0];
                        if (method_string == "打开" && END_CHAR == '盘')
                        {
                            // Upper-casing lets a lowercase letter such as "d" pass the range
                            // check, while the letter keeps its original case in the path that is
                            // passed to Explorer.
                            if (HarddiskLetter.ToUpper().ToCharArray()[0] >= 'A' && HarddiskLetter.ToUpper().ToCharArray()[0] <= 'Z')
                            {
                                // A drive command then falls through to the chain below; none of
                                // its fixed commands match, so it reaches the ListView search, and
                                // because cmdFlag is already true the invalid-command notice is
                                // not shown.
                                cmdFlag = true;

                                //通知有效指令
                                taskBarNotify("执行指令", cmd, true);
                                //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                                Application.DoEvents();

                                try
                                {
                                    // Any exception from starting the process is caught and shown
                                    // in an error dialog instead of propagating to the caller.
                                    Process.Start("explorer.exe", HarddiskLetter + ":\\");
                                }
                                catch (Exception er)
                                {
                                    MessageBox.Show(er.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }

                    if (cmd == "打开光驱")
                    {
                        // The "wait" flag makes the MCI call return only after the tray command
                        // finishes, so the calling thread is held until then; the close branch
                        // below works the same way.
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();
                        //使用播放器开关光驱
                        mciSendString("Set cdaudio door open wait", "", 0, IntPtr.Zero);
                    }
                    else if (cmd == "关闭光驱")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();
                        //使用播放器开关光驱
                        mciSendString("Set cdaudio door closed wait", "", 0, IntPtr.Zero);
                    }
                    else if (cmd == "退出程序")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();

                        Application.Exit();
                    }
                    else if (cmd == "注销用户")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();

                        // The logoff, restart and shutdown branches differ only in the flag passed
                        // to COSshutdown.DoExitWin.
                        COSshutdown.DoExitWin(COSshutdown.EWX_LOGOFF);
                    }
                    else if (cmd == "重启计算机")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();

                        COSshutdown.DoExitWin(COSshutdown.EWX_REBOOT);
                    }
                    else if (cmd == "关闭计算机")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();

                        COSshutdown.DoExitWin(COSshutdown.EWX_SHUTDOWN);
                    }
                    //默认打开记事本
                    else if (cmd == "打开记事本")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();

                        try
                        {
                            // Notepad, Calculator and Paint are started by executable name alone,
                            // with no directory given; a failure shows the same error dialog as
                            // the drive branch.
                            Process.Start("notepad.exe");
                        }
                        catch (Exception er)
                        {
                            MessageBox.Show(er.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    //默认打开计算器
                    else if (cmd == "打开计算器")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();

                        try
                        {
                            Process.Start("calc.exe");
                        }
                        catch (Exception er)
                        {
                            MessageBox.Show(er.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else if (cmd == "打开画图")
                    {
                        cmdFlag = true;

                        //通知有效指令
                        taskBarNotify("执行指令", cmd, true);
                        //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                        Application.DoEvents();

                        try
                        {
                            Process.Start("mspaint.exe");
                        }
                        catch (Exception er)
                        {
                            MessageBox.Show(er.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    //最后查找响应的ListView中条目的指令内容
                    else
                    {
                        //遍历ListView查找指定string
                        foreach (ListViewItem item in lv.Items)
                        {
                            //匹配到特定的指令，注意指令要区分大小写，否则找不到要执行的快捷方式
                            if (cmd.Equals(item.Text))
                            {
                                // The comparison is exact and case-sensitive, and the loop does
                                // not stop at a match, so every item whose text equals cmd gets
                                // its own notice, sound thread and launch.
                                cmdFlag = true;

                                //通知有效指令
                                taskBarNotify("执行指令", cmd, true);
                                //控制当前线程停止做任何其他事情允许应用程序处理所有未完成的窗口消息，通知渲染才是实时的
                                Application.DoEvents();

                                //启动目标进程
                                try
                                {
                                    // The target is read from the second column; an item without
                                    // that column throws here, and the catch turns that into an
                                    // error dialog.
                                    Process.Start(item.SubItems[1].Text);
                                }
                                catch (Exception er)
                                {
                                    MessageBox.Show(er.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }//end else

                    //如果指令执行结束都没有找到执行动作则
                    if (!cmdFlag)
                    {
                        // Only reached while listening is on and no branch set cmdFlag, so an
                        // unknown command given while paused produces no notice or sound; passing
                        // false selects the failure sound.
                        taskBarNotify("无效指令识别", "[" + cmd + "]:请重新下达指令！！", false);
                    }
                    cmdFlag = false;

                }//end 开关开启
            }//end general else
        }

        /// <summary>
        /// 播放操作成功音效
        /// </summary>
        private static void ToPlaySuccess()
        {
            //读写音效路径
            string m_SuccessPath = Application.StartupPath + "\\tipSounds\\notify_success.wav";
            // If the sound file is missing, nothing is played and no error is raised; the popup
            // still shows, since taskBarNotify does not wait for this thread.
            if (File.Exists(m_SuccessPath))
            {
                CPlayWaves.Play(m_SuccessPath);

                Tplay.Abort();
            }

        }

        /// <summary>
        /// 播放操作失败音效
        /// </summary>
        private static void ToPlayFail()
        {
            //读写音效路径
            string m_FailPath = Application.StartupPath + "\\tipSounds\\notify_fail.wav";
            // Follows the same rules as the success sound, using notify_fail.wav from the same
            // folder.
            if (File.Exists(m_FailPath))
            {
                CPlayWaves.Play(m_FailPath);

                Tplay.Abort();
            }

        }

        /// <summary>
        /// 状态栏通知信息
        /// </summary>
        /// <param name="title">通知标题</param>
        /// <param name="content">通知内容</param>
        private static void taskBarNotify(string title, string content, bool tipFlag)
        {
            // Each call starts a fresh thread and stores it in Tplay, replacing any earlier
            // reference.
            if (tipFlag)
            {
                //开启指令成功启动线程提示
                Tplay = new Thread(new ThreadStart(ToPlaySuccess));
                // Playback runs on its own thread, so the popup and the command's action go ahead
                // without waiting for the sound.
                Tplay.Start();
            }
            else
            {
                //开启指令失败启动线程提示
                Tplay = new Thread(new ThreadStart(ToPlayFail));
                Tplay.Start();
            }

            //声明
            TaskbarNotifier taskbarNotifier1 = new TaskbarNotifier();

            //设置背景
            taskbarNotifier1.SetBackgroundBitmap(Resources.bk2, Color.FromArgb(255, 0, 255));

            //设置按钮
            taskbarNotifier1.SetCloseBitmap(Resources.close, Color.FromArgb(255, 0, 255), new Point(170, 12));

            //设置大小
            taskbarNotifier1.TitleRectangle = new Rectangle(25, 20, 120, 25);
            // A new TaskbarNotifier is built for every notice, with the same background and close
            // bitmaps, the color (255, 0, 255) passed with both, and fixed title and content
            // rectangles; the title, the content and three fixed numbers are then passed to Show.
            taskbarNotifier1.ContentRectangle = new Rectangle(20, 41, 160, 68);

            //显示
            taskbarNotifier1.Show(title, content, 200, 3000, 200);

        }
        #endregion
    }
}
