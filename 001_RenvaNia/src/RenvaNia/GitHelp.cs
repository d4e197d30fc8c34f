/*
 * Drives the git command-line client as a child process, both to detect it and to keep a local
 * folder in sync with a remote repository. Each operation runs its blocking process work inside
 * Task.Factory.StartNew and awaits it. Every exception, including git not being found, is caught
 * and turned into false. AutoUpdata is the entry point: it pulls when the folder already holds a
 * LICENSE file. A forced update deletes that copy and clones afresh, and a folder without LICENSE
 * is cloned into directly.
 */
using ColkFx.Log;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace RenvaNia
{
   public class GitHelp
    {
        public GitHelp()
        {
        }

        public async static Task<bool> CheckGitExist()
        {
            try
            {
                // Starting a process named git relies on PATH lookup; if it cannot be found, Start
                // throws and the inner catch returns false.
                return await Task<bool>.Factory.StartNew(() =>
                {
                    try
                    {
                        Process pc = new Process
                        {
                            StartInfo =
                        {
                            CreateNoWindow=true,
                            FileName = "git",
                            Arguments = "--help",
                    
                            UseShellExecute = false,
                            RedirectStandardError = true,
                            RedirectStandardInput = true,
                            RedirectStandardOutput = true
                        }
                        };

                        pc.Start();
                        // Reading all of stdout waits until git closes it; reaching true needs no
                        // particular exit code, only that every step in the block completes
                        // without throwing.
                        pc.StandardOutput.ReadToEnd();
                        pc.Kill();
                        pc.Close();
                        return true;
                    }
                    catch
                    {
                    }
                    return false;
                });
            }
            catch
            {
            }
            return false;
        }
        public async static Task<bool> AutoUpdata(string gitAddress, string LocalPath,bool forceUpdata=false)
        {
            try
            {
                // A LICENSE file at the folder root is taken as the marker of an existing
                // checkout; the path is joined with a backslash.
                if (Directory.Exists(LocalPath) && File.Exists(LocalPath + "\\LICENSE"))
                {
                    //文件存在，执行更新操作
                    if (forceUpdata)
                    {
                        // Attributes are reset to Normal first because a recursive
                        // Directory.Delete fails on read-only files.
                        foreach (var file in Directory.GetFiles(LocalPath, "*", SearchOption.AllDirectories))
                        {
                            File.SetAttributes(file, FileAttributes.Normal);
                        }
                        Directory.Delete(LocalPath, true);
                        return await GitClone(gitAddress, LocalPath);
                    }
                    else
                    {
                        // Without force, the existing checkout is updated in place through
                        // GitPull.
                        return await GitPull(LocalPath);
                    }
                  
                }
                else
                {
                    return await GitClone(gitAddress, LocalPath);
                }
            }
            catch
            {

            }
            return false;
        }
        static async private Task<bool> GitClone(string gitAddress,string LocalPath)
        {
            try
            {
                return await Task<bool>.Factory.StartNew(() =>
                {
                    try
                    {
                        Process pc = new Process
                        {
                            StartInfo =
                        {
                            CreateNoWindow=true,
                            FileName = "git",
                    
                            UseShellExecute = false,
                            RedirectStandardError = true,
                            RedirectStandardInput = true,
                            RedirectStandardOutput = true
                        }
                        };
                        pc.StartInfo.ArgumentList.Add("clone");
                        // The -- separator keeps the address from being read as a git option even
                        // if it starts with a dash; ArgumentList quotes each item, so spaces in
                        // LocalPath are passed intact.
                        pc.StartInfo.ArgumentList.Add("--");
                        pc.StartInfo.ArgumentList.Add(gitAddress);
                        pc.StartInfo.ArgumentList.Add(LocalPath);

                        pc.Start();
                       
                        // Error is read in the background and output drained before WaitForExit,
                        // so neither full pipe can leave both processes waiting on each other.
                        pc.BeginErrorReadLine();
                        pc.StandardOutput.ReadToEnd();
                        pc.WaitForExit();
                        pc.Close();
                        // Success is judged by a .gitignore existing in LocalPath after git exits;
                        // the exit code is not consulted, so a repository without .gitignore
                        // reports false.
                        if (Directory.Exists(LocalPath) && File.Exists(LocalPath + "\\.gitignore"))
                        {
                            return true;
                        }
                    }
                    catch
                    {
                    }
                    return false;
                });
            }
            catch
            {
            }
            return false;
        }
        static async private Task<bool> GitPull(string LocalPath)
        {
            try
            {
                return await Task<bool>.Factory.StartNew(() =>
                {
                    try
                    {
                        // WorkingDirectory makes git act on the repository in LocalPath; the
                        // remote name origin is fixed.
                        var pc=new Process();
                        pc.StartInfo.CreateNoWindow = true;
                        pc.StartInfo.FileName = "git";
                        pc.StartInfo.WorkingDirectory = LocalPath;
                        pc.StartInfo.ArgumentList.Add("pull");
                        pc.StartInfo.ArgumentList.Add("origin");
                        pc.StartInfo.UseShellExecute = false;
                        pc.StartInfo.CreateNoWindow = true;
                        pc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        pc.StartInfo.RedirectStandardError = true;
                        pc.StartInfo.RedirectStandardInput = true;
                        pc.StartInfo.RedirectStandardOutput = true;
                        pc.Start();
                        // Output and error are read in the background, so neither pipe can fill
                        // up before git exits.
                        pc.BeginErrorReadLine();
                        pc.BeginOutputReadLine();
                        // No OutputDataReceived or ErrorDataReceived handler is attached, so the
                        // streamed lines are read and discarded.
                        pc.WaitForExit();
                        pc.Close();
                        // True means git started and exited; a pull that ends with a nonzero exit
                        // code still returns true.
                        return true;
                    }
                    catch
                    {
                    }
                    return false;
                });
            }
            catch
            {
            }
            return false;
        }
    }
}
