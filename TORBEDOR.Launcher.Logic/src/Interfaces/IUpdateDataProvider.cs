/*
 * Declares fetching UpdateData from the address of a latest-version XML file.
 */
using System;
using TORBEDOR.Launcher.Logic.Configuration.ConfigData;

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface IUpdateDataProvider
    {
        UpdateData GetUpdateData(Uri latestVersionXmlFileAddress);
    }
}
