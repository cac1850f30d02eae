// Stand-in for the NativeShare plugin: prints each share's subject, text and file on the screen output.
using System;

public class NativeShare
{
    string file, subject, text;
    public NativeShare AddFile(string path) { file = path; return this; }
    public NativeShare SetSubject(string value) { subject = value; return this; }
    public NativeShare SetText(string value) { text = value; return this; }
    public void Share() => Console.WriteLine($"[share] subject: {subject}\n[share] text: {text}\n[share] file: {file}");
}
