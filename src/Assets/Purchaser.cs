/*
 * Sells the four reputation packs through Store. Start wires each shop button to buy its product
 * id, and updateTexts copies each product's store title and price into the shop's labels. A
 * purchase the store confirms is reported to the server with customField, which is sent empty
 * unless setCustomField was called first, while a failed one shows a bubble with the store's
 * reason.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;

// The reputation shop's purchases: the four packs' titles and prices from the store, each button buys its pack,
// and a purchase that the store confirms is reported to the server with the page's custom field.
public class Purchaser : MonoBehaviour {

    public serverCommunicator serverComm;

    string customField = string.Empty;

    void Start() {
        reputationShopHandler shop = GetComponent<reputationShopHandler> ();
        shop.repBtn10.onClick.AddListener (delegate() { buy ("reputation10"); });
        shop.repBtn20.onClick.AddListener (delegate() { buy ("reputation20"); });
        shop.repBtn50.onClick.AddListener (delegate() { buy ("reputation50"); });
        shop.repBtn100.onClick.AddListener (delegate() { buy ("reputation100"); });
    }

    public void setCustomField(string custom) {
        customField = custom;
    }

    public void updateTexts() {
        reputationShopHandler shop = GetComponent<reputationShopHandler> ();
        showProduct ("reputation10", shop.repTitle10, shop.repPriceTag10);
        showProduct ("reputation20", shop.repTitle20, shop.repPriceTag20);
        showProduct ("reputation50", shop.repTitle50, shop.repPriceTag50);
        showProduct ("reputation100", shop.repTitle100, shop.repPriceTag100);
    }

    void showProduct(string productId, Text title, Text priceTag) {
        Product product = Store.product (productId);
        title.text = product.title;
        priceTag.text = product.price;
    }

    void buy(string productId) {
        // The first delegate runs on success and sends act and id as query parameters and the
        // product id and custom field as form fields; serverComm's default flags apply, so any
        // content in the answer replaces the game screen and becomes the last call.
        Store.purchase (productId, delegate(Product product) {
            Dictionary<string, string> purchase = new Dictionary<string, string> () {
                { "act", "mobile_purchase" },
                { "id", "71" },
            };
            Dictionary<string, string> postData = new Dictionary<string, string> () {
                { "product", product.id },
                { "custom", customField },
            };
            serverComm.sendRequest (purchase, postData);
        }, delegate(Product product, string reason) {
            // The failure path reaches gameController and contentParser through serverComm's own
            // object, so both must be components on that same object.
            gameController gameControl = serverComm.GetComponent<gameController> ();
            serverComm.GetComponent<contentParser> ().processMain_bubble ("Purchase failed", "Nothing was bought: " + reason + ".", ref gameControl.mainCanvas);
        });
    }
}
