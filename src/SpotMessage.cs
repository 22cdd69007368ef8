/*
 * Plain holder pairing a spot ID with a resource name, an action and a JSON payload; the
 * constructor only copies its four arguments into public fields.
 */
using System;

namespace SpotLib
{
    class SpotMessage
    {
        public int SpotID;
        public string Resource;
        public string Action;
        public Newtonsoft.Json.Linq.JToken Payload;

        public SpotMessage(int spotID, string resource, string action, Newtonsoft.Json.Linq.JToken payload)
        {
            this.SpotID = spotID;
            this.Resource = resource;
            this.Action = action;
            this.Payload = payload;
        }
    }
}
