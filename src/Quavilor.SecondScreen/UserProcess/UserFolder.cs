using System;

namespace Quavilor.SecondScreen.UserProcess
{
    /// <summary>
    /// Folders of the signed-in user, the one this process runs for.
    /// </summary>
    public static class UserFolder
    {
        public static string GetFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }
    }
}
