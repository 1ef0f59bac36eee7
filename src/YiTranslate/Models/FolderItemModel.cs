/*
 * Holds one folder or file entry for a list: name, path, text content, audio length, format,
 * times, counts, size text, transcription state and icon path. Only Name raises PropertyChanged,
 * so it is the one value whose later changes reach bound controls.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace YiTranslate.Models
{
    public class FolderItemModel : INotifyPropertyChanged
    {
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the Name setter raises the
        /// event with "Name".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Content { get; set; }
        public string FullPath { get; set; }
        public string AudioTime { get; set; }
        public string FileFormat { get; set; }
        public DateTime CreationTime { get; set; }  // 创建时间
        public DateTime LastWriteTime { get; set; } // 最近访问时间
        public long FileCount { get; set; }
        public long FolderCount { get; set; }
        public string SizeText { get; set; }

        /// <summary>
        /// 0 means not transcribed yet, 1 means transcribed, 2 means transcription is running.
        /// </summary>
        public int TransferState { get; set; } = 0;//转写状态，0为未转写，1为转写成功，2为转写中
        public string IconPath { get; set; }
    }
}
