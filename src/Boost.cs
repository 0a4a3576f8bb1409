/*
 * Holds one boost of a drop type with its purchase time and purchased flag; both constructors mark
 * it active, the copy constructor regardless of the source's state.
 */
using System;

public class Boost
{
	public DropType type{ get; private set;}
	
	public DateTime timePurchase;
	public bool isActive;
	public bool isPurchased;

	
	public Boost( DropType type, float value, DateTime timePurchase, bool isPurchcased )
	{
		this.type = type;
		this.timePurchase = timePurchase;
		isPurchased = isPurchcased;
		isActive = true;
	}
	
	public Boost( Boost boost )
	{
		type = boost.type;
		timePurchase = boost.timePurchase;
		isPurchased = boost.isPurchased;
		isActive = true;
	}
}
