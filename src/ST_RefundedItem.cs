/*
 * Reads one refunded purchase from a parsed key-value record and exposes its id, product and
 * creation time read-only.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ST_RefundedItem  {

	private int _Id;
	private string _ProdcuctId;
	private long _TimeStamp;


	public ST_RefundedItem(Dictionary<string, object> itemInfo)  {
		// Every key must be present; a missing one makes the indexer throw KeyNotFoundException.
		_Id =  Convert.ToInt32(itemInfo["id"]);
		_ProdcuctId =  Convert.ToString(itemInfo["product_id"]);
		_TimeStamp =  Convert.ToInt64(itemInfo["time_created"]);
		

	}


	public int Id {
		get  {
			return _Id;			
		}
	}

	public string ProdcuctId {
		get  {
			return _ProdcuctId;			
		}
	}
	
	public long TimeStamp {
		get  {
			return _TimeStamp;			
		}
	}

}
