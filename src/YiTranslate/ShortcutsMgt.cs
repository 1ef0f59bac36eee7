/*
 * Renames a desktop shortcut once, at construction, when a stored flag says it has not been done
 * yet and the region setting is not CN. Both app name types start from the same old shortcut name
 * and differ only in the new name.
 */
using System;
using System.IO;
using System.Windows;

namespace YiTranslate
{
    class ShortcutsMgt
    {
        public ShortcutsMgt()
        {
            var area = SettingLoadModel.Area;
            if (SettingLoadModel.DesktopExe == 0 && "CN" != area)
            {
                UpdateShortcut();
            }
        }
        private void UpdateShortcut()
        {
            try
            {
                // 获取桌面路径
                string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

                // 原始文件路径
                string oldShortcut = "";
                string newShortcut = "";
                string exePath = "";

                if (App.AppNameType == 0)
                {
                    oldShortcut = Path.Combine(desktopPath, "自由说.lnk");
                    newShortcut = Path.Combine(desktopPath, "YiTranslate.lnk");
                    exePath = Path.Combine(desktopPath, "自由说.lnk");
                }
                else
                {
                    oldShortcut = Path.Combine(desktopPath, "自由说.lnk");
                    newShortcut = Path.Combine(desktopPath, "WorldFreetalk.lnk");
                    exePath = Path.Combine(desktopPath, "自由说.lnk");
                }

                if (File.Exists(oldShortcut))
                {
                    // 重命名快捷方式文件（等同于重命名文件）
                    File.Move(oldShortcut, newShortcut);
                    Console.WriteLine("文件名称已更改成功！");
                    // The flag is set only after a successful move, so a missing old shortcut or a
                    // failed move leaves it at 0 and the rename is tried again on the next
                    // construction.
                    SettingLoadModel.DesktopExe = 1;
                }
                else
                {
                    Console.WriteLine("原文件不存在。");
                }
            }
            catch (IOException e)
            {
                Console.WriteLine($"文件操作错误: {e.Message}");
            }
        }
    }
}
