/*
 * A component whose Unity callbacks all have empty bodies.
 */
using UnityEngine;

public class MapObjectScale : MonoBehaviour 
{
	
	public void Awake()
	{

	}
	
	public void Start()
	{

	}
	
	public void OnEnable()
	{

	}
	
	public void OnDisable()
	{

	}
	
	public void Update()
	{

	}
	
}
