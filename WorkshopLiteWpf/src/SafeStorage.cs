/*
 * Checks image file names against a root folder, and restores a backup folder holding
 * workshop_data.xml plus "images" and "machine_images" into the live locations. Restore first
 * copies the backup into a temporary stage, then copies the current live files into a safety
 * folder, and only then overwrites live images and swaps in the data file. If that last phase
 * fails, the recorded image changes are reverted from the safety copy. The stage is always deleted
 * at the end, and linked (reparse-point) files and folders are refused.
 */
using System;
using System.Collections.Generic;
using System.IO;

public static class SafeStorage
{
 public static string ImagePath(string root,string name)
 {
  // An empty string means the name was rejected. Names that are blank, padded with spaces, end in
  // a dot, are "." or "..", are rooted, contain a separator or hold invalid characters are all
  // rejected; for example "a/b.jpg" fails because GetFileName returns "b.jpg".
  if(string.IsNullOrWhiteSpace(name)||name!=name.Trim()||name.EndsWith(".")||name=="."||name==".."||Path.IsPathRooted(name)||Path.GetFileName(name)!=name||name.IndexOfAny(Path.GetInvalidFileNameChars())>=0)return "";
  if(Directory.Exists(root)&&(File.GetAttributes(root)&FileAttributes.ReparsePoint)!=0)return "";
  var rootPath=Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar);var path=Path.GetFullPath(Path.Combine(root,name));
  // After full-path normalization, the file must sit directly in the root, compared
  // case-insensitively.
  if(!string.Equals(Path.GetDirectoryName(path),rootPath,StringComparison.OrdinalIgnoreCase))return "";
  if(File.Exists(path)&&(File.GetAttributes(path)&FileAttributes.ReparsePoint)!=0)return "";
  return path;
 }
 static void Copy(string from,string to)
 {
  // Refuses a linked source; an existing destination is overwritten.
  if((File.GetAttributes(from)&FileAttributes.ReparsePoint)!=0)throw new IOException("Linked backup files are not supported.");
  File.Copy(from,to,true);
 }
 public static void Restore(string source,string dataFile,string imageDir,string machineDir,string backupDir)
 {
  Restore(source,dataFile,imageDir,machineDir,backupDir,null);
 }
 /// <summary>
 /// validateStaged gets the staged data file path, and any exception it throws stops the restore
 /// before any live file is overwritten.
 /// </summary>
 public static void Restore(string source,string dataFile,string imageDir,string machineDir,string backupDir,Action<string> validateStaged)
 {
  foreach(var folder in new[]{imageDir,machineDir,backupDir})
   if(Directory.Exists(folder)&&(File.GetAttributes(folder)&FileAttributes.ReparsePoint)!=0)throw new IOException("Linked data folders are not supported.");
  var root=Path.GetDirectoryName(dataFile);
  var stamp=Guid.NewGuid().ToString("N");
  var stage=Path.Combine(root,"restore-stage-"+stamp);
  // The Guid suffix keeps two restores started in the same second from sharing a safety folder.
  // The folder is left in place after a successful restore.
  var currentSafety=Path.Combine(backupDir,"BeforeRestore_"+DateTime.Now.ToString("yyyyMMdd_HHmmss")+"_"+stamp);
  var changes=new List<string[]>();
  Directory.CreateDirectory(stage);
  try
  {
   // The backup must contain workshop_data.xml or the copy throws; missing image folders are
   // allowed and simply stage empty.
   Copy(Path.Combine(source,"workshop_data.xml"),Path.Combine(stage,"workshop_data.xml"));
   if(validateStaged!=null)validateStaged(Path.Combine(stage,"workshop_data.xml"));
   foreach(var directory in new[]{"images","machine_images"})
   {
    var oldPath=Path.Combine(source,directory);
    var stagedPath=Path.Combine(stage,directory);
    Directory.CreateDirectory(stagedPath);
    if(Directory.Exists(oldPath))
    {
     if((File.GetAttributes(oldPath)&FileAttributes.ReparsePoint)!=0)throw new IOException("Linked backup folders are not supported.");
     foreach(var file in Directory.GetFiles(oldPath))Copy(file,Path.Combine(stagedPath,Path.GetFileName(file)));
    }
   }
   Directory.CreateDirectory(currentSafety);
   if(File.Exists(dataFile))Copy(dataFile,Path.Combine(currentSafety,"workshop_data.xml"));
   foreach(var directory in new[]{"images","machine_images"})
   {
    var currentPath=directory=="images"?imageDir:machineDir;Directory.CreateDirectory(currentPath);
    var safetyPath=Path.Combine(currentSafety,directory);Directory.CreateDirectory(safetyPath);
    foreach(var file in Directory.GetFiles(currentPath))Copy(file,Path.Combine(safetyPath,Path.GetFileName(file)));
   }
   try
   {
    foreach(var directory in new[]{"images","machine_images"})
    {
     var currentPath=directory=="images"?imageDir:machineDir;
     foreach(var file in Directory.GetFiles(Path.Combine(stage,directory)))
     {
      var target=Path.Combine(currentPath,Path.GetFileName(file));
      // Each change is recorded before its copy, so a file that fails partway is still rolled
      // back. Entries marked "old" are restored from the safety copy; entries marked "new" are
      // deleted.
      changes.Add(new[]{target,Path.Combine(currentSafety,directory,Path.GetFileName(file)),File.Exists(target)?"old":"new"});
      Copy(file,target);
     }
    }
    var stagedData=Path.Combine(stage,"workshop_data.xml");
    // File.Replace keeps the previous data file as ".bak"; when no data file exists yet, the
    // staged file is moved into place.
    if(File.Exists(dataFile))File.Replace(stagedData,dataFile,dataFile+".bak",true);else File.Move(stagedData,dataFile);
   }
   catch
   {
    var rollbackErrors=new List<Exception>();
    foreach(var change in changes)
    {
     try
     {
      if(change[2]=="old")Copy(change[1],change[0]);
      else if(File.Exists(change[0]))File.Delete(change[0]);
     }
     catch(Exception rollback){rollbackErrors.Add(rollback);}
    }
    // If any rollback step failed, the error names the safety folder; otherwise the original
    // exception is rethrown.
    if(rollbackErrors.Count>0)throw new IOException("Restore failed. Recovery copy: "+currentSafety,new AggregateException(rollbackErrors));
    throw;
   }
  }
  finally
  {
   // Cleanup errors are swallowed so they cannot hide the restore's own result.
   try{if(Directory.Exists(stage))Directory.Delete(stage,true);}catch{}
  }
 }
}
