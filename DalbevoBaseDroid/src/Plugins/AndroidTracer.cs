/*
 * Sends exception reports to Raygun. Attach sets up the shared RaygunClient and hooks a handler
 * that tags each outgoing message, and Report wraps an exception and sends it in the background;
 * Report relies on RaygunClient.Current, so Attach must run first.
 */
using System;
using System.Collections.Generic;
using Mindscape.Raygun4Net;
using Dalbevo.Base.Infrastructure.Config;
using Dalbevo.Base.Infrastructure.Plugins;

namespace Dalbevo.Base.Droid.Plugins
{
    /// <inheritdoc />
    public class AndroidTracer : ITracer
    {
        #region Public Methods and Operators

        /// <inheritdoc />
        public void Attach()
        {
            RaygunClient.Attach("RAYGUN_API_KEY_PLACEHOLDER");         // raygunclient should be attached
            RaygunClient.Current.SendingMessage += RaygunOnSendingMessage;
        }

        /// <inheritdoc />
        public void Report(Exception exception, string message)
        {
            // Every failure, including a client that has not been attached yet, is swallowed, so
            // reporting never throws into the caller.
            try
            {
                // The new exception carries message and keeps the original as its InnerException,
                // so the report shows both.
                var ex = new Exception(message, exception);
                RaygunClient.Current.SendInBackground(ex);	    // Use async to avoid lockups on timeouts.
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs before each message is sent. The Contains checks stop the "android" and branding
        /// tags from being added twice.
        /// </summary>
        private void RaygunOnSendingMessage(object sender, RaygunSendingMessageEventArgs args)
        {
            try
            {
                if (args.Message.Details.Tags == null)
                {
                    args.Message.Details.Tags = new List<string>();
                }

                if (!args.Message.Details.Tags.Contains("android"))
                {
                    args.Message.Details.Tags.Add("android");
                }

                if (!args.Message.Details.Tags.Contains(ClientConfig.Current.BrandingTag))
                {
                    args.Message.Details.Tags.Add(ClientConfig.Current.BrandingTag);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
