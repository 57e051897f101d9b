using UnityEngine;

public class PropertyHolder : MonoBehaviour
{
	public enum Status
	{
		A, B, C
	}
	public Status state;
	public int valForAB;
	public int valForA;
	public int valForC;
	public bool controllable;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
