// Plays Android's part: builds the launch intent from the command line, starts MainActivity
// through the stand-in and prints the startup way and value that the app took.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Dalbevo.Base;
using Dalbevo.Public.Droid;

if (args.Length == 0)
{
    Console.WriteLine("usage: Launcher LINK | send FILE... (device folder: " + Android.AndroidDevice.Root + ")");
    return 1;
}

var intent = new Intent();
if (args[0] == "send")
{
    var files = args.Skip(1).Select(f => Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(f)))).ToList();
    intent.Action = files.Count == 1 ? Intent.ActionSend : Intent.ActionSendMultiple;
    if (files.Count == 1)
        intent.PutExtra(Intent.ExtraStream, files[0]);
    else
        intent.PutParcelableArrayListExtra(Intent.ExtraStream, files);
}
else
{
    intent.Action = Intent.ActionView;
    intent.Data = Android.Net.Uri.Parse(args[0]);
}

new Instrumentation().CallActivityOnCreate(new MainActivity { Intent = intent }, null);

var value = App.StartupValue is List<string> list ? string.Join(", ", list) : App.StartupValue;
Console.WriteLine($"startup way: {App.StartupWay}");
Console.WriteLine($"startup value: {value}");
return 0;
