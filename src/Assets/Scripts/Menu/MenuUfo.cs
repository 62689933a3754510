/*
 * Menu object script whose Unity callbacks all have empty bodies.
 */
using UnityEngine;

public class MenuUfo : MonoBehaviour 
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
	
	public void Update () 
	{
		
	}
}
