/*
 * Package that confirms refunds by posting their ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_ConfirmRefunds : WS_BasePackage {
	public const string PackId = "ConfirmRefunds";

	private List<int> _RefundedIds;

	public WS_ConfirmRefunds(List<int> refundedIds):base(PackId) {
		_RefundedIds = refundedIds;		
	}
	
	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();		
		// The list is copied to an array only when data is generated, so ids added after
		// construction are still sent.
		post.Add("ids", _RefundedIds.ToArray());
		return post;	
	}
}
