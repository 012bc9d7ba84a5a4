/*
 * Holds references to four reputation purchase buttons, suffixed 10, 20, 50 and 100, each paired
 * with a title Text and a price-tag Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class reputationShopHandler : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public Button repBtn10;

	public Button repBtn20;

	public Button repBtn50;

	public Button repBtn100;

	public Text repTitle10;

	public Text repTitle20;

	public Text repTitle50;

	public Text repTitle100;

	public Text repPriceTag10;

	public Text repPriceTag20;

	public Text repPriceTag50;

	public Text repPriceTag100;
}
