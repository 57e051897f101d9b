/*
 * Keeps the in-memory list of FAQ models built from JSON entries. ModelUpdateOrAdd removes the
 * model whose faqID equals the entry's parsed "SortOrder" value, then appends a fresh model
 * through InitModelFromCache, so an updated FAQ moves to the end of the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class FAQManager : AModelManager
{

	private List<FAQModel> faqs; //stores all FAQs on the system in FAQModel format.

	public FAQManager() 
	{
		cacheFilename = "FAQ.cache";
		faqs = new List<FAQModel>();
	}
	
	public override string GetManagerName()
	{
		return "FAQ Manager";
	}
	
	public override string GetKey()
	{
		return "SortOrder";
	}
	
	public override string GetModelField()
	{
		return "FAQs";
	}
	
	/// <summary>
	/// Linear search over Faqs that returns the first model with a matching faqID, or null when
	/// none matches.
	/// </summary>
	public FAQModel GetFAQ(int faqID)
	{
		foreach( FAQModel faq in Faqs )
		{
			if( faq.faqID == faqID )
				return faq;
		}
		return null;
	}

	public override void ClearModels()
	{
		faqs.Clear();
	}	

	public ReadOnlyCollection<FAQModel> Faqs {
		get {
			// AsReadOnly wraps the live list instead of copying it, so callers see later changes
			// but cannot add or remove items.
			return faqs.AsReadOnly();
		}
	}

	public override void ModelUpdateOrAdd (JSONObject entry)
	{
		JSONObject field = entry.GetField(GetKey()); 
		// int.Parse throws if the "SortOrder" text is not an integer; for "3" the key is 3, which
		// is compared with faqID.
		int key = int.Parse( field.ToStringPlain() );
		FAQModel found = null;

		foreach( FAQModel model in faqs )
		{
			if(model.faqID == key)
			{
				found = model;
				break;
			}

		}

		//Remove entry if found
		if( found != null )
		{
			faqs.Remove( found );
		}
		
		InitModelFromCache( entry );
	}
	
	public override void InitModelFromCache (JSONObject cachedModel)
	{
		FAQModel model = new FAQModel( cachedModel );
		faqs.Add( model );
	}
	
	public override void Clean (JSONObject localEntry)
	{
	}

}//end FAQManager
