/*
 * Declares file, directory, file-version, Windows service, profile-string and process operations
 * as one interface. StartWindowsService returns an Error object for its outcome, while the
 * existence checks return bool.
 */
using FenbeRex.ZendaNex.Error;

namespace FenbeRex.ZendaNex.SystemCallFactory
{
    public interface ISystemCall
    {	void CopyDirectory(string a_SourceDirectoryName, string a_DestinationDirectoryName, bool a_Overwrite);

	    bool DirectoryExists(string a_Path);      

        void CreateDirectory(string a_Path);      

        void DirectoryDelete(string a_Path, bool a_Recursive);
        
        FileVersion GetVersionInfo(string a_Path);

	    bool IsWindowsServiceinstalled(string a_ServiceName);

        Error.Error StartWindowsService(string a_ServiceName);

	    int WritePrivateProfileString(string a_Section, string a_Key, string a_Val, string a_FilePath);

	    System.Diagnostics.Process StartProcess(System.Diagnostics.ProcessStartInfo a_ProcessStartInfo);

	    /// <summary>
	    /// Unlike the overload above, which builds a Process from start info, this one takes an
	    /// existing Process and an output handler; ProcessBeginOutputReadLine and
	    /// ProcessWaitForExit take that same Process object.
	    /// </summary>
	    bool StartProcess(System.Diagnostics.Process a_Process, System.Diagnostics.DataReceivedEventHandler a_DataReceivedEventHandler);

	    void ProcessBeginOutputReadLine(System.Diagnostics.Process a_Process);

	    void ProcessWaitForExit(System.Diagnostics.Process a_Process);
	    
	    //File 

	    bool FileExists(string a_Path);

	    void FileWriteAllText(string a_Path, string a_Contents, System.Text.Encoding a_Encoding);

	    void FileDelete(string a_Path);
    }
}
