/*
 * Stores the byte array given to setVariable and returns that same array reference from
 * getVariable.
 */
using UnityEngine;
using UnityEngine.UI;

public class setParameter : MonoBehaviour
{
	public void setVariable(byte[] data)
	{
		this.myBinary = data;
	}

	public byte[] getVariable()
	{
		return this.myBinary;
	}

	private byte[] myBinary;
}
