using System;
using System.IO;
using static AJavaTools;
using Services;


namespace Assets.Scripts.Services.Network
{
  /// <summary>
  /// Class that writes payload session
  /// content to the special log sessions file.
  /// Do not write any commands which contains
  /// security information! This file should be sent
  /// to the customer service upon their request
  /// </summary>
  public class SessionWriter : global::Services.Service
  {
    /// <summary>
    /// The log file name
    /// </summary>
    public string FileName
    {
        get
        {
        	// Local date in the name starts a new file each day; writes after midnight go to the
        	// next day's file.
        	return Path.Combine(GameInfo.GetFilesPath(), DateTime.Now.Date.ToString("yyyy.MM.dd") + ".session.txt");
        }
    }

    public void WriteCommand(Zenmetor.ContractKiller3.Game.Server.Cmd cmd)
    {
      try{
        // Only the command's type name is logged, never its contents.
        string line = cmd.GetType().Name;

        // The writer is disposed after each command, so every line is flushed and the file is not
        // held open.
        using(StreamWriter writer = GetSessionLog())
        {
            writer.WriteLine(line);
        }

      }
      catch(Exception ex)
      {
        // Logging failures are swallowed so a file error never breaks the command flow.
        GlobalLogger.Error("Session writer error: {0}", ex.Message);
      }
    }

    public void ClearSessionLog()
    {
      File.Delete(FileName);
    }

    private StreamWriter GetSessionLog()
    {
      // Both branches create the file when missing; CreateText would truncate an existing file, so
      // it is used only when the file is absent.
      if(File.Exists(FileName) == false)
      {
        return File.CreateText(FileName);
      }
      else
      {
        return File.AppendText(FileName);
      }
    }
  }
}
