/*
 * Describes a condition for JSON, with Id taken from Condition_Id and Description from a field of
 * the same name; only these two properties take part.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EltaTo.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Condition
    {
        private int _id;
        public Condition()
        {
        }

        #region Public Properties
        [JsonProperty("Condition_Id")]
		public int Id 
		{
			get{ return _id; }
			set{ _id = value; }
        }

        private string _description;
        [JsonProperty]
		public string Description
		{
			get{ return _description; }
			set{ _description = value; }
		}
        #endregion
    }

}
