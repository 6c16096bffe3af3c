using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace FennoRix.Communication
{
    [Serializable]
    public class Message
    {
        #region enum

        [Serializable]
        public enum Actions
        {
            None,
            Acknolegement,
            Enabled,
            Disabled,
            /// <summary>
            /// Request player to play the single line using the message
            /// </summary>
            PlaySingleLineRequest,
            /// <summary>
            /// response for already row send to Ide/
            /// </summary>
            PlayLineUpdateResponse,
            /// <summary>
            /// Request to get the variables value when debugging
            /// </summary>
            VariableValuesRequest,
            /// <summary>
            /// Response for VariableValuesRequest.
            /// this is further down broken into other messages
            /// </summary>
            VariableValuesResponse,
            UpdateParameterRequest,
            UpdateSnapImageRequest,
            SnapPointRequest,
            SnapPointResponse,
            HookScriptRequest,
            HookScriptResponse,
            StopDebugPlay,
            /// <summary>
            /// it is first time asynchronous call for getting the values whcih will be changed when execution in progress
            /// </summary>
            VariableValuesResponseForFirstTime,
            MessageAcknowledgement
        }
        #endregion

        #region Properties
        private Actions actionName;

        [XmlAttribute("ActionName")]
        public Actions ActionName
        {
            get { return actionName; }
            set { actionName = value; }
        }
        
        private SerializableDictionary<string, string> parameters;

        public SerializableDictionary<string, string> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }
        #endregion

        #region Constructore
        public Message()
        {
            actionName = Actions.None;
            parameters = new SerializableDictionary<string, string>();
        }
        /// <summary>
        /// parameterised constructor used from sendmessage
        /// </summary>
        /// <param name="_actionName"></param>
        /// <param name="_parameters"></param>
        public Message(Actions _actionName, SerializableDictionary<string, string> _parameters)
        {
            actionName = _actionName;
            parameters = _parameters;
        }
        #endregion

        #region methods
        /// <summary>
        /// Serializes the message class instance
        /// </summary>
        /// <returns>Byte Array</returns>
        internal byte[] Serialize()
        {
            try
            {
                MemoryStream mem = new MemoryStream();
                XmlSerializer serials = new XmlSerializer(typeof(Message));
                serials.Serialize(mem, this);

                List<Byte> lstBytes = new List<byte>();
                lstBytes.AddRange(mem.ToArray());

                // A single byte 2 is appended after the XML as a terminator, presumably to let the
                // receiver find the message end.
                lstBytes.Add(2);
                return lstBytes.ToArray();
            }
            catch (Exception)
            {
                // Callers must handle null on serialization failure.
                return null;
            }
        }

        /// <summary>
        /// Returns a de-serialised Message class object from the Byte array
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        internal Message FromBytes(byte[] buffer)
        {
            try
            {
                // Only trailing zero bytes are removed; any terminator byte 2 still present at the
                // end makes deserialization fail and return null.
                buffer = TrimArray(buffer);
                //if buffer contains only null values then do not deserialize as it raises exception
                if (buffer.Length == 0)
                    return null;
                MemoryStream mem = new MemoryStream(buffer);
                XmlSerializer serials = new XmlSerializer(typeof(Message));
                return (Message)serials.Deserialize(mem);
            
            }
            catch (Exception) 
            {
                return null;
            }
        }
        /// <summary>
        /// Removes any empty byte slots at the end of the array, as if it remains, 
        /// On deserializing into a Message object will throw Exception.
        /// eg: <Message><ActionName>PlaySingleLineReq</ActionName></Message>guid<0>
        ///     <SnapPointRequest Status="true" sessionId="39204dss9f98302" />\0\0
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private byte[] TrimArray(byte[] buffer)
        {
            int i = 0;
            // Stops at the last non-zero byte; i is -1 if every byte is zero.
            for ( i = buffer.Length -1; i >=0 ; i--)
            {
                if (!buffer[i].Equals((byte)0))
                    break;
            }
            // Length i drops the last non-zero byte as well, which for a message ending in the
            // appended byte 2 removes that terminator; an all-zero buffer gives length -1, which
            // throws and yields null from FromBytes.
            byte[] newBytes = new byte[i];
            for (int j = 0; j < newBytes.Length; j++)
            {
                newBytes[j] = buffer[j];
            }
            return newBytes;
        }
        #endregion
    }
}
