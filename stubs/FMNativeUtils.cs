// Stand-in for the native share plugin, which cannot be had here: the share dialog is printed with
// the size of the image file it would attach.
using System;
using System.IO;

public class FMNativeUtils
{
    public static FMNativeUtils Instance { get; } = new FMNativeUtils();

    public void OpenShareDialog(string text, string subject, string imagePath)
    {
        long size = File.Exists(imagePath) ? new FileInfo(imagePath).Length : 0;
        Console.WriteLine("[share] " + subject + " | " + text + " | " + imagePath + " (" + size + " bytes)");
    }
}
