using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.Error;
using System.Diagnostics;
using System.IO;
using System.Text;
using FenbeRex.ZendaNex.UnmanagedInterface;
using Microsoft.VisualBasic.FileIO;

namespace FenbeRex.ZendaNex.SystemCallFactory
{
    /// <summary>
    /// Implementation of System Call Interface. Hold collection of system function call.
    /// The system intrastructure encapulate all the system call so it will be easier to test.
    /// </summary>
    internal class SystemCall : ISystemCall
    {
        /// <summary>
        /// Constructor
        /// </summary>
        private SystemCall() { }
        /// <summary>
        /// recursively copies all the contents of a source directory to a destination diectory
        /// </summary>
        /// <param name=" a_SourceDirectoryName">The name of the directory to copy</param>
        /// <param name=" a_DestinationDirectoryName">The directory to copy a_SourceDirectoryName into</param>
        /// <param name=" a_Overwrite">Indicates whether files in the destination directory whould be overwritten</param>
        public void CopyDirectory(string a_SourceDirectoryName, string a_DestinationDirectoryName, bool a_Overwrite)
        {
            // With a_Overwrite false, a file that already exists in the destination makes
            // FileSystem.CopyDirectory throw IOException. The destination directory is created
            // when it is missing.
            FileSystem.CopyDirectory(a_SourceDirectoryName, a_DestinationDirectoryName, a_Overwrite);
        }
        /// <summary>
        /// Determines whether the path refers to an existing directory on the disk
        /// </summary>
        /// <param name=" a_Path">The path to test</param>
        /// <returns>true if path refers to an existing directory; otherwise false</returns>
        public bool DirectoryExists(string a_Path)
        {
            // Returns false rather than throwing for a null, empty or malformed path, or when the
            // caller lacks permission.
            return Directory.Exists(a_Path);
        }
        /// <summary>
        /// Creates a directory and all it's subdirectories
        /// </summary>
        /// <param name=" a_Path">The path of the directory to create</param>
        public void CreateDirectory(string a_Path)
        {
            // A directory that already exists is not an error; the call returns without changes.
            Directory.CreateDirectory(a_Path);
        }
        /// <summary>
        /// Deletes a directory and all it's contents
        /// </summary>
        /// <param name=" a_Path">The path of the directory to delete</param>
        /// <param name=" a_Recursive">true to remove subdirectories and files; otherwise false </param>
        public void DirectoryDelete(string a_Path, bool a_Recursive)
        {
            // With a_Recursive false the directory must be empty, otherwise IOException is thrown.
            Directory.Delete(a_Path, a_Recursive);
        }
        /// <summary>
        /// Returns a FileVersion object reflecting the resources in the file at the given path
        /// </summary>
        /// <param name=" a_Path">The file path</param>
        /// <returns>FileVersion object image of the given a_Path</returns>
        public FileVersion GetVersionInfo(string a_Path)
        {
            FileVersion l_FileVersion = new FileVersion();
            // Throws FileNotFoundException when the file does not exist. A file without a version
            // resource yields all four parts as zero.
            FileVersionInfo l_FileVersionInfo = FileVersionInfo.GetVersionInfo(a_Path);
            // Only the numeric file version parts are copied; the product version and the string
            // fields are dropped.
            l_FileVersion.FileBuildPart = l_FileVersionInfo.FileBuildPart;
            l_FileVersion.FileMajorPart = l_FileVersionInfo.FileMajorPart;
            l_FileVersion.FileMinorPart = l_FileVersionInfo.FileMinorPart;
            l_FileVersion.FilePrivatePart = l_FileVersionInfo.FilePrivatePart;
            return l_FileVersion;
        }
        /// <summary>
        /// Determines whether the given window service is installed.
        /// </summary>
        /// <param name=" a_ServiceName">The Window service to check</param>
        /// <returns>true if given window service is installed; otherwise false</returns>
        public bool IsWindowsServiceinstalled(string a_ServiceName)
        {
            return ExternalCallServiceControlInterface.ServiceIsInstalled(a_ServiceName);
        }
        /// <summary>
        /// Start given window service
        /// </summary>
        /// <param name=" a_ServiceName">The Window service to start</param>
        /// <returns>Return object type of Error</returns>
        public Error.Error StartWindowsService(string a_ServiceName)
        {
            return ExternalCallServiceControlInterface.StartService(a_ServiceName);
        }
        /// <summary>
        /// Copies a string into the specified section of an initialization file. 
        /// </summary>
        /// <param name=" a_Section">The name of the section to which the string will be copied. 
        /// If the section does not exist, it is created. 
        /// The name of the section is case-independent; 
        /// the string can be any combination of uppercase and lowercase letters</param>
        /// <param name=" a_Key">The name of the key to be associated with a string</param>
        /// <param name=" a_Val">A null-terminated string to be written to the file</param>
        /// <param name=" a_FilePath">The name of the initialization file</param>
        /// <returns>
        /// Return nonzero if the function successfully copies the string to the initialization file; 
        /// otherwise, zero.To get extended error information, call GetLastError
        /// </returns>
        public int WritePrivateProfileString(string a_Section, string a_Key, string a_Val, string a_FilePath)
        {
            return ExternCalls.WritePrivateProfileString(a_Section, a_Key, a_Val, a_FilePath);
        }
        /// <summary>
        /// Starts (or reuses) the process resource that is specified by the parameter containing 
        /// start-up information for the process, including the file name of the process resource. 
        /// </summary>
        /// <param name=" a_ProcessStartInfo">The ProcessStartInfo that contains the information that is used 
        /// to start the process, including the file name and any command-line arguments.</param>
        /// <returns>A new Process component that is associated with the 
        /// process resource,or null if no process resource is started</returns>
        public Process StartProcess(ProcessStartInfo a_ProcessStartInfo)
        {
            // The returned Process belongs to the caller, who must check it for null and dispose
            // it.
            return Process.Start(a_ProcessStartInfo);
        }
        /// <summary>
        /// Starts the process resource that is specified by the parameter containing process 
        /// start information (for example, the file name of the process to start) and associates the
        /// resource with a new Process component.
        /// </summary>
        /// <param name=" a_Process">The process that will be started</param>
        /// <param name=" a_DataReceivedEventHandler">The method that will handle the event</param>
        /// <returns>True if a process resource is started; false if no new process resource is
        /// started (for example, if an existing process is reused)</returns>
        public bool StartProcess(Process a_Process, DataReceivedEventHandler a_DataReceivedEventHandler)
        {
            // The handler is attached before Start so no line is missed. Lines arrive only after
            // ProcessBeginOutputReadLine, and only if the start info redirects standard output.
            // The handler is never detached, so a second call on the same Process adds it twice.
            a_Process.OutputDataReceived += a_DataReceivedEventHandler;
            // Makes the Process raise Exited; OutputDataReceived does not depend on this flag.
            a_Process.EnableRaisingEvents = true;
            return a_Process.Start();
        }
        /// <summary>
        /// Begins asynchronous read operations on the redirected Standard Output stream
        /// of the application.
        /// </summary>
        /// <param name=" a_Process">The process that will start to buffer output</param>
        public void ProcessBeginOutputReadLine(Process a_Process)
        {
            // Valid only after Start, on a process with redirected standard output, and only once
            // per process; otherwise it throws InvalidOperationException.
            a_Process.BeginOutputReadLine();
        }
        /// <summary>
        /// Instructs the Process component to wait indefinitely for the associated process to exit.
        /// </summary>
        /// <param name=" a_Process">The process that will wait for it to exit</param>
        public void ProcessWaitForExit(Process a_Process)
        {
            // Blocks with no timeout. When output is read asynchronously, this overload also waits
            // until the last output line has reached the handler.
            a_Process.WaitForExit();
        }
        /// <summary>
        /// Determines whether the specified file exists
        /// </summary>
        /// <param name=" a_Path">The path of the file to check</param>
        public bool FileExists(string a_Path)
        {
            // Returns false and never throws for a null, empty or invalid path, for missing
            // permission, or for a path that names a directory.
            return File.Exists(a_Path);
        }
        /// <summary>
        /// Creates a new file, writes the specified string to the file, and then closes the file.
        /// If the target file already exists, it is overwrite the file.
        /// </summary>
        /// <param name="a_Path">he file to write to.</param>
        /// <param name="a_Contents">The string to write to the file.</param>
        /// <param name="a_Encoding">Character encoding to use.</param>
        public void FileWriteAllText(string a_Path, string a_Contents, Encoding a_Encoding)
        {
            // The parent directory must exist, otherwise DirectoryNotFoundException is thrown; an
            // existing file is replaced.
            File.WriteAllText(a_Path, a_Contents, a_Encoding);
        }
        /// <summary>
        /// Deletes the specified file.
        /// Note that no exception is thrown if the specified file does not exist.
        /// </summary>
        /// <param name="a_Path">The name of the file to be deleted.</param>
        public void FileDelete(string a_Path)
        {
            File.Delete(a_Path);
        }
    }
}
