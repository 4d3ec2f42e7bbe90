/*
 * Describes a drug for JSON, with a brand id, a text Mtm_Id and a description besides its name and
 * id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EltaTo.Models
{
	/// <summary>
	/// Opt-in JSON drug model; Id comes from "Galmerex_Id" and Name from "Generic_Name".
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Drug
	{
		private string _genericName;
		private int    _drugdexId;
		private int    _brandId;
		private string _mtmId;
        private string _description;
        public Drug()
        {
        }

        #region Public Properties
        [JsonProperty("Generic_Name")]
		public string Name 
		{
			get{ return _genericName; }
			set{ _genericName = value; }
		}

		[JsonProperty("Galmerex_Id")]
		public int Id
		{
			get{ return _drugdexId; }
			set{ _drugdexId = value; }
		}

		/// <summary>
		/// BrandId is kept apart from Id and is read from Brand_Name_Id.
		/// </summary>
		[JsonProperty("Brand_Name_Id")]
		public int BrandId
		{
			get{ return _brandId; }
			set{ _brandId = value; }
		}

		/// <summary>
		/// Kept as a string, unlike the numeric ids.
		/// </summary>
		[JsonProperty("Mtm_Id")]
		public string MtmId
		{
			get{ return _mtmId; }
			set{ _mtmId = value; }
		}



        /// <summary>
        /// No name is given, so the JSON field is Description.
        /// </summary>
        [JsonProperty]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        #endregion
    }
}
