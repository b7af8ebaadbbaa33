// Stand-in of Raygun4Net: each report becomes a message with the exception and tags, passes
// SendingMessage, and is kept as a JSON file in the device's raygun outbox (no crash server here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Mindscape.Raygun4Net
{
    public class RaygunErrorMessage
    {
        public string ClassName { get; set; }
        public string Message { get; set; }
        public RaygunErrorMessage InnerError { get; set; }
    }

    public class RaygunMessageDetails
    {
        public RaygunErrorMessage Error { get; set; }
        public IList<string> Tags { get; set; }
    }

    public class RaygunMessage
    {
        public DateTime OccurredOn { get; set; }
        public RaygunMessageDetails Details { get; set; }
    }

    public class RaygunSendingMessageEventArgs : EventArgs
    {
        public RaygunSendingMessageEventArgs(RaygunMessage message)
        {
            Message = message;
        }

        public RaygunMessage Message { get; }
    }

    public class RaygunClient
    {
        public static RaygunClient Current { get; private set; }

        public event EventHandler<RaygunSendingMessageEventArgs> SendingMessage;

        public static string Outbox => Android.AndroidDevice.Dir("raygun", "outbox");

        public static void Attach(string apiKey) => Current = new RaygunClient();

        public void SendInBackground(Exception exception)
        {
            var message = new RaygunMessage { OccurredOn = DateTime.UtcNow, Details = new RaygunMessageDetails { Error = Error(exception) } };
            SendingMessage?.Invoke(this, new RaygunSendingMessageEventArgs(message));
            // The message is written to the outbox on the calling thread here, whereas Raygun4Net
            // sends it over the network in the background.
            File.WriteAllText(Path.Combine(Outbox, Guid.NewGuid() + ".json"), JsonSerializer.Serialize(message));
        }

        private static RaygunErrorMessage Error(Exception exception) => exception == null ? null
            : new RaygunErrorMessage { ClassName = exception.GetType().FullName, Message = exception.Message, InnerError = Error(exception.InnerException) };
    }
}
