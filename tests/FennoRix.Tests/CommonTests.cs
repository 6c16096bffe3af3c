/*
 * Checks three round trips. SecurityMethods encryption must give back the original text, accept
 * bytes as well as strings, and depend on the key. A Message must survive Serialize and FromBytes.
 * AAConfiguration must keep values apart by component and section.
 */
using System;
using System.Text;
using FennoRix.Communication;
using FennoRix.Configuration;
using FennoRix.Security;
using Xunit;

namespace FennoRix.Tests
{
    public class CommonTests : WorkingFolder
    {
        [Fact]
        public void EncryptedStringsDecryptToTheSameText()
        {
            SecurityMethods security = new SecurityMethods();
            foreach (string text in new[] { "plain text", "Ünïcode, with | separators = 1" })
            {
                string cipher = security.EncryptString(text, "key");
                Assert.NotEqual(text, cipher);
                Assert.Equal(text, security.DecryptString(cipher, "key"));
            }
            // Input that is not Base64 must decrypt to an empty string instead of throwing.
            Assert.Equal("", security.DecryptString("not base64 !", "key"));

            // The key argument is the key: bytes encrypted with it decrypt as a string with it.
            byte[] bytes = security.EncryptBytes(Encoding.UTF8.GetBytes("plain text"), "key");
            // EncryptBytes output, once Base64-encoded, must be readable by DecryptString, so the
            // two methods share one cipher format.
            Assert.Equal("plain text", security.DecryptString(Convert.ToBase64String(bytes), "key"));
            Assert.NotEqual(security.EncryptString("plain text", "key"), security.EncryptString("plain text", "other key"));
        }

        [Fact]
        public void MessageSurvivesSerializeAndFromBytes()
        {
            SerializableDictionary<string, string> parameters = new SerializableDictionary<string, string>();
            parameters.Add("Line", "12");
            parameters.Add("Task", @"C:\My Projects\a.tamx");
            byte[] bytes = new Message(Message.Actions.PlaySingleLineRequest, parameters).Serialize();

            Message message = new Message().FromBytes(bytes);

            Assert.Equal(Message.Actions.PlaySingleLineRequest, message.ActionName);
            Assert.Equal(2, message.Parameters.Count);
            Assert.Equal(@"C:\My Projects\a.tamx", message.Parameters["Task"]);
            // Sixty-four zero bytes are not a message, so FromBytes must return null.
            Assert.Null(new Message().FromBytes(new byte[64]));
        }

        [Fact]
        public void ConfigurationKeepsValuesPerComponent()
        {
            // Main.config holds no value yet here, so the default comes back.
            Assert.Equal("none", AAConfiguration.GetValue(AAComponents.Main, "Preferences", "JavaBit", "none"));

            AAConfiguration.SetValue(AAComponents.Main, "Preferences", "JavaBit", "64");
            AAConfiguration.SetValue(AAComponents.Main, "Preferences", "Other", "x");

            Assert.Equal("64", AAConfiguration.GetValue(AAComponents.Main, "Preferences", "JavaBit", "none"));
            // Player reads its own Player.config, so the value written for Main stays out of
            // sight.
            Assert.Equal("none", AAConfiguration.GetValue(AAComponents.Player, "Preferences", "JavaBit", "none"));
            // The key exists only under Preferences, so under another section the default comes
            // back.
            Assert.Equal("none", AAConfiguration.GetValue(AAComponents.Main, "Other", "JavaBit", "none"));
        }
    }
}
