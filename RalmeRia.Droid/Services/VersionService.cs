/*
 * Builds a display string from the installed package's version name and code, e.g. name 1.2 and
 * code 5 give "version 1.2(5)".
 */
using System;
using RalmeRia.Services;
using Android.App;

namespace RalmeRia.Droid.Services
{
    public class VersionService : IVersionService
    {
        #region Public Methods
        public string GetVersion()
        {
            var context = Application.Context;
            // Flag 0 asks for basic package info, which already includes both version fields.
            var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return String.Format("version {0}({1})"
                                 , packageInfo.VersionName
                                 , packageInfo.VersionCode);
        }
        #endregion
    }
}
