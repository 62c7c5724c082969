/*
 * Holds one car's price in credits and three star ratings, each defaulting to 3.
 */
using UnityEngine;

[System.Serializable()]
public class CarInfo 
{
	public int creditsCost;
	public int speedStars = 3;
	public int accelStars = 3;
	public int boostStars = 3;

}
