/*
 * Stores the skate's named stats as boxed values in a Hashtable keyed by StatName. Typed
 * properties cast on read and send every write through setStat. Before storing, setStat raises
 * onChange with the value passed by reference, so a subscriber can replace it. velocity is not
 * stored: its getter builds it from speed and skateDirection, and its setter splits it back into
 * them.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handlers run in turn on the same reference, and the value stored is whatever the last handler
/// leaves there.
/// </summary>
public delegate void StatWillChangeHandler(StatName name, ref object value);

public enum StatName {
	speed,
	acceleration,
	maxSpeed,
	strafeSpeed,
	money,
	moneyIncome,
	points,
	pointsIncome,
	energy,
	maxEnergy,
	isPenetrationAvailable,
	isAlive
}

public class NewStats : MonoBehaviour {
	private Hashtable statValues = new Hashtable();
	public Vector3 skateDirection;
	
	//properties
	public float speed {
		// Unboxing needs an exact type match: a stat that was never set unboxes null and throws,
		// and an int stored under speed would throw an InvalidCastException here.
		get{ return (float)getStat (StatName.speed); }
		set{ setStat (StatName.speed, value); }
	}
	
	public float acceleration {
		get{ return (float)getStat (StatName.acceleration); }
		set{ setStat (StatName.acceleration, value); }
	}
	
	public float maxSpeed {
		get{ return (float)getStat (StatName.maxSpeed); }
		set{ setStat (StatName.maxSpeed, value); }
	}
	
	public float strafeSpeed {
		get{ return (float)getStat (StatName.strafeSpeed); }
		set{ setStat (StatName.strafeSpeed, value); }
	}
	
	public float money {
		get{ return (float)getStat (StatName.money); }
		set{ setStat (StatName.money, value); }
	}
	
	public float moneyIncome {
		get{ return (float)getStat (StatName.moneyIncome); }
		set{ setStat (StatName.moneyIncome, value); }
	}
	
	public float points {
		get{ return (float)getStat (StatName.points); }
		set{ setStat (StatName.points, value); }
	}
	
	public float pointsIncome {
		get{ return (float)getStat (StatName.pointsIncome); }
		set{ setStat (StatName.pointsIncome, value); }
	}
	
	public int energy {
		get{ return (int)getStat (StatName.energy); }
		set{ setStat (StatName.energy, value); }
	}
	
	public int maxEnergy {
		get{ return (int)getStat (StatName.maxEnergy); }
		set{ setStat (StatName.maxEnergy, value); }
	}
	
	public bool isPenetrationAvailable {
		get{ return (bool)getStat (StatName.isPenetrationAvailable); }
		set{ setStat (StatName.isPenetrationAvailable, value); }
	}
	
	public bool isAlive {
		get{ return (bool)getStat (StatName.isAlive); }
		set{ setStat (StatName.isAlive, value); }
	}
	
	public Vector3 velocity {
		// Example: speed 10 and direction (0,0,1) give (0,0,10), and setting (3,0,4) stores
		// direction (0.6,0,0.8) with speed 5. Setting zero stores a zero direction, so velocity
		// stays zero whatever speed becomes until a new direction is set.
		get{ return speed * skateDirection; }
		set{ skateDirection = value.normalized; speed = value.magnitude; }
	}

	//Делегат для перехвата
	public event StatWillChangeHandler onChange;

	public void setStat(StatName stat, object value) {
		//Перехват значений
		if (onChange != null){
			onChange(stat,ref value);
		}

		// The indexer adds or overwrites, so each stat keeps exactly one entry.
		statValues[stat] = value;
	}
	
	public object getStat(StatName name){
		return statValues[name];
	}
	
	// Use this for initialization
	void Start () {
		speed = 10;
		maxEnergy = 2;
		Debug.Log(speed);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
