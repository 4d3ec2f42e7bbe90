/*
 * Describes an allergy for JSON and maps each property to a fixed field name.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EltaTo.Models
{
	/// <summary>
	/// Opt-in means only members marked JsonProperty are read or written, and the private fields
	/// are skipped.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Allergy	
	{
		private int   _id;
        private int _allergyCategoryId;
		private string _mtmId;
        private string _allergyType;
        public Allergy()
        {
        }

        #region Public Properties
        [JsonProperty("Allergy_Id")]
		public int Id 
		{
			get{ return _id; }
			set{ _id = value; }
		}

		[JsonProperty("Alr_Category_Id")]
        public int AllergyCategoryId
		{
			get{ return _allergyCategoryId; }
			set{ _allergyCategoryId = value; }
		}

		[JsonProperty("Mtm_Id")]
        public string MtmId
		{
			get{ return _mtmId; }
			set{ _mtmId = value; }
		}

		[JsonProperty("Type")]
		public string AllergyType
		{
			get{ return _allergyType; }
			set{ _allergyType = value; }
		}
        private string _description;
        /// <summary>
        /// No name is given here, so this property maps to a JSON field called Description.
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
