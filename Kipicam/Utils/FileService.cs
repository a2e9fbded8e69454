/*
 * Offers two file checks: existence through File.Exists, and a lock test that tries to open the
 * file and decides from the exception that is thrown.
 */
using System;
using System.IO;
using Home.Properties;

namespace Home.Utils
{
    public class FileService
    {
        #region File checking method.

        public static bool isFileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public static bool isFileLocked(string filePath)
        {
            Stream stream = null;
            try
            {
                // FileMode.Open with default access asks for read/write, so any other IOException,
                // such as a sharing violation, counts as locked. A missing file or folder counts
                // as not locked, and those two handlers must come before the IOException one
                // because both types derive from it. Any other exception, such as
                // UnauthorizedAccessException, propagates.
                stream = new FileStream(filePath, FileMode.Open);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (Exception)
            {
                throw;                    
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }

        #endregion
    }
}
