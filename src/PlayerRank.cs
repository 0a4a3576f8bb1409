/*
 * A read-only record of one rank's number, points, bee reward and stats increase, all fixed by the
 * constructor and exposed through getters.
 */
using UnityEngine;

public class PlayerRank  {
	private int _rank;
	private uint _points;
	private int _beesReward;
	private int _statsIncrease;

	public PlayerRank( int rank, uint points, int reward, int statsIncrease )
	{
		_rank = rank;
		_points = points;
		_beesReward = reward;
		_statsIncrease = statsIncrease;
	}

	public int RankValue {
		get { return _rank;}
	}

	public uint Points {
		get{ return _points;}
	}

	public int BeesReward{
		get{ return _beesReward;}
	}

	public int StatsIncrease{
		get{ return _statsIncrease;}
	}
}
