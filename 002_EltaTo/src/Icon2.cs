/*
 * Maps each tile's icon name (Label) to a Font Awesome class string (Icon) through one fixed
 * static list, Data, built when the type is first used. Its 21 entries have distinct Labels,
 * though drug_interactions and drug_interactions_consumer share one glyph.
 */
using System.Collections.Generic;

namespace EltaTo
{
	/// <summary>
	/// Lookup from a tile's icon name to its glyph class.
	/// </summary>
	public class Icon2
	{
		public string Label { get; set; }
		/// <summary>
		/// Two space-separated classes, a style prefix then the glyph, for example "fas fa-baby".
		/// </summary>
		public string Icon { get; set; }

		/// <summary>
		/// The field cannot be reassigned, but any caller can still change the list and its
		/// entries, and every user of Data sees the change.
		/// </summary>
		public static readonly List<Icon2> Data = new List<Icon2>
		{
			new Icon2 { Label = "drugs_dosage_az", Icon = "fas fa-prescription-bottle" },
			new Icon2 { Label = "drugs_A_Z", Icon = "fas fa-capsules" },
			new Icon2 { Label = "drugs_conditions_list", Icon = "fas fa-notes-medical" },
			new Icon2 { Label = "drugs_drug_class_list", Icon = "fas fa-layer-group" },
			new Icon2 { Label = "drugs_fda_alerts", Icon = "fas fa-exclamation-triangle" },
			new Icon2 { Label = "fda_pi_az", Icon = "fas fa-book-medical" },
			new Icon2 { Label = "drugs_pro_article_az", Icon = "fas fa-newspaper" },
			new Icon2 { Label = "resource_list", Icon = "fas fa-book-open" },
			new Icon2 { Label = "drug_interactions_consumer", Icon = "fas fa-exchange-alt" },
			new Icon2 { Label = "drug_interactions", Icon = "fas fa-exchange-alt" },
			new Icon2 { Label = "search_my_meds", Icon = "fas fa-clipboard-list" },
			new Icon2 { Label = "drugs_phonetic_search", Icon = "fas fa-volume-up" },
			new Icon2 { Label = "drugs_imprint_search", Icon = "fas fa-pills" },
			new Icon2 { Label = "drugs_pregnancy", Icon = "fas fa-baby" },
			new Icon2 { Label = "drugs_price_guide", Icon = "fas fa-dollar-sign" },
			new Icon2 { Label = "drugs_sfx_az", Icon = "fas fa-heartbeat" },
			new Icon2 { Label = "drugs_symptom_checker_consumer", Icon = "fas fa-stethoscope" },
			new Icon2 { Label = "sec_questions", Icon = "fas fa-question-circle" },
			new Icon2 { Label = "remove_ads", Icon = "fas fa-ban" },
			new Icon2 { Label = "drug_discount_card", Icon = "fas fa-id-card" },
			new Icon2 { Label = "drugs_compare", Icon = "fas fa-balance-scale" }
		};
	}
}
