/*
 * Gate state built from a key-value dictionary and written back out as a MiniJSON string with the
 * same keys, where metaData travels as its own nested JSON string.
 */
using Facebook.MiniJSON;
using System.Collections.Generic;

namespace com.pellano.slingo.data
{    
    public class GateResult
    {
        public string id;
        public string mapId;
        public List<object> metaData;
        public double unlockDate;
        public bool locked = true;

        public GateResult()
        {

        }

        /// <summary>
        /// Each key must be present and must hold the exact boxed type cast here, or the lookup or
        /// the cast throws.
        /// </summary>
        public GateResult(Dictionary<string, object> data)
        {
            id = (string)data["id"];
            mapId = (string)data["mapId"];
            unlockDate = (double)data["unlockDate"];
            metaData = (List<object>)Json.Deserialize((string)data["metadata"]);
            locked = (bool)data["locked"];
        }

        public override string ToString()
        {
            var data = new Dictionary<string, object>();
            data.Add("id", id);
            data.Add("mapId", mapId);
            data.Add("unlockDate", unlockDate);
            data.Add("metadata", Json.Serialize(metaData));
            data.Add("locked", locked);

            return Json.Serialize(data);
        }
    }
}
