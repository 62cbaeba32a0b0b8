/*
 * Plays a wave file on the calling thread, blocks until playback ends, and then disposes the
 * player.
 */
using System.Media;

namespace SoundControl
{
    class CPlayWaves
    {
        /// <summary>
        /// 播放波形文件，播放结束后才返回
        /// </summary>
        /// <param name="path">wav文件路径</param>
        public static void Play(string path)
        {
            using (SoundPlayer player = new SoundPlayer(path))
            {
                player.PlaySync();
            }
        }
    }
}
