/*
 * Campaign data that ST_WebServerManager fills from a reply's four text fields; ImageSprite is not
 * filled there.
 */
using UnityEngine;

public class ST_CampaignInfo
{
	public string Full_text;
	public string Short_text;
	public string Image;
	public string Src;
	public Sprite ImageSprite;
}
