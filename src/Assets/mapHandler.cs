/*
 * Places the player icon on a scrolling map from grid coordinates and switches the scroll view
 * between a map image and a locations image. setUserPosition turns cells into both icon offsets
 * and normalized scroll positions, so the view follows the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class mapHandler : MonoBehaviour {

    public Image gameMap;
    public Image gameLocations;
    public Button moveNorthBtn;
    public Button moveSouthBtn;
    public Button moveWestBtn;
    public Button moveEastBtn;
    public Text locationText;
    public GameObject playerIcon;
    public Button showMapBtn;
    public Button showLocationsBtn;
    public ScrollRect myContent;
    int userX;
    int userY;

    void Start () {
    }

    /// <summary>
    /// Used to keep scroll positions within 0 to 1.
    /// </summary>
    public float LimitToRange(float value, float inclusiveMinimum, float inclusiveMaximum)
    {
        if (value < inclusiveMinimum) { return inclusiveMinimum; }
        if (value > inclusiveMaximum) { return inclusiveMaximum; }
        return value;
    }

    public void setUserPosition(int x, int y) {
        userX = x;
        userY = y; 

        // Each cell is 47.86 units wide and 42.4 tall, offset by 29.5 and -25; for x 2 and y 3 the
        // icon sits at 125.22, -152.2.
        float normX = 29.5f + (47.86f * x);
        float normY = -25f - (42.4f * y);
        
        // x is divided by 25 and y by 20, then clamped; y is inverted because a vertical position
        // of 1 is the top. y 5 gives 0.75, and any x of 25 or more gives 1.
        float horizontalPosition = LimitToRange (userX / 25f, 0f, 1f);
         float verticalPosition = 1 - LimitToRange (userY/ 20f, 0f, 1f);
        
        myContent.horizontalNormalizedPosition = horizontalPosition;
        myContent.verticalNormalizedPosition = verticalPosition;
        
        playerIcon.GetComponent<RectTransform> ().localPosition = new Vector3(normX, normY, 0);
    }
    public void setLocationText(string txt) {
        locationText.text = txt;
    }

    public void showMap() {
        gameMap.gameObject.SetActive (true);
        gameLocations.gameObject.SetActive (false);
        // The visible image becomes the scroll content, so scrolling and the normalized positions
        // act on it.
        myContent.content = gameMap.GetComponent<RectTransform>();
    }

    public void showLocations() {
        gameMap.gameObject.SetActive (false);
        gameLocations.gameObject.SetActive (true);
        myContent.content = gameLocations.GetComponent<RectTransform>();
    }
}
