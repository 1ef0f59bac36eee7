/*
 * Simulates key events through keybd_event so a caller can type Shift+Enter. The calls must come
 * in this order: press Shift, tap Enter, then release Shift, or Shift stays held down.
 */
using System;
using System.Runtime.InteropServices;

namespace YiTranslate
{
    /// <summary>
    /// 模拟按键：Shift+Enter 换行
    /// </summary>
    public static class KeyDownHelper
    {
        private const byte VK_SHIFT = 0x10;
        private const byte VK_RETURN = 0x0D;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public static void ShiftKeyPressDown()
        {
            keybd_event(VK_SHIFT, 0, 0, UIntPtr.Zero);
        }

        public static void EnterKeyPress()
        {
            // A down event followed by an up event makes one full Enter press.
            keybd_event(VK_RETURN, 0, 0, UIntPtr.Zero);
            keybd_event(VK_RETURN, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }

        public static void ShiftKeyPressUp()
        {
            keybd_event(VK_SHIFT, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
