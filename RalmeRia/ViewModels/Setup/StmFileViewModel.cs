/*
 * Turns an StmFile into display strings for a list row: the file name, a label built from prefix
 * and version, and a formatted date added.
 */
using RalmeRia.Dtos;
using GalaSoft.MvvmLight;

namespace RalmeRia.ViewModels.Setup
{
    public class StmFileViewModel : ViewModelBase
    {
        private string _dateAdded;
        private string _displayName;
        private string _fileName;

        public StmFileViewModel(StmFile stmFile)
        {
            FileName = stmFile.FileName;
            // A Prefix of "X" and a FileVersion of 2 give "X - v.2".
            DisplayName = $"{stmFile.Prefix} - v.{stmFile.FileVersion}";
            // Two-digit day, month and year followed by 24-hour time.
            DateAdded = stmFile.DateAdded.ToString("dd.MM.yy HH:mm:ss");
        }
        public string FileName
        {
            get => _fileName;
            set => Set(ref _fileName, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => Set(ref _displayName, value);
        }

        public string DateAdded
        {
            get => _dateAdded;
            set => Set(ref _dateAdded, value);
        }
    }
}
