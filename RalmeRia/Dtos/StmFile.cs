/*
 * Keeps a file name and its bytes, and splits the name at hyphens into a prefix and a version,
 * logging and throwing when the name does not fit.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using RalmeRia.Common;

namespace RalmeRia.Dtos
{
    public class StmFile
    {
        public StmFile(string filename, byte[] filecontent)
        {
            FileName = filename;
            FileContent = filecontent;
            ParseFileName(filename);
        }

        public string FileName { get; set; }

        public string Prefix { get; set; }

        public string FileVersion { get; set; }

        public byte[] FileContent { get; set; }

        public DateTime DateAdded { get; set; }

        private void ParseFileName(string filename)
        {
            try
            {
                var fileNameSplit = filename.Split('-');

                Prefix = fileNameSplit[0];
                // The version is the second segment minus its last four characters, so
                // "ABC-1.02.3.stm" gives prefix "ABC" and version "1.02.3"; later segments are
                // ignored.
                FileVersion = fileNameSplit[1].Substring(0, fileNameSplit[1].Length - 4);
            }
            catch (Exception e)
            {
                // Reached for a null name, a name without a hyphen or a second segment under four
                // characters. ILogger must be registered in SimpleIoc, and only the original
                // message survives in the new exception.
                var logger = SimpleIoc.Default.GetInstance<ILogger>();
                var message = $"Invalid format of filename [{filename}]. Expected: Prefix-X.XX.X.stm{Environment.NewLine}{e.Message}";
                logger.Debug(message);
                throw new Exception(message);
            }
        }
    }
}
