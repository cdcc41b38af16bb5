/*
 * Test screen that shows a loading panel until the ads system reports loading, fetches a cloud
 * book by id, and lists its characters sheet in a text field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestAds : MonoBehaviour {
  [SerializeField]
  private GameObject loadingPanel;
  [SerializeField]
  private Text statusText;
  [SerializeField]
  private Text charText;
  [SerializeField]
  private string bookId;

  void Start () {
    loadingPanel.SetActive(true);
    LANRIDORCloud.FetchBook(bookId, OnLoad);
    GBNHZinit.AddOnLoadListener(OnAdsLoad);
  }

  void OnDestroy () {
    GBNHZinit.RemoveOnLoadListener(OnAdsLoad);
  }

  void OnAdsLoad (bool ok) {
    loadingPanel.SetActive(false);
  }

  void OnLoad (string id, bool succsess) {
    // Results for another id show the failure message too.
    if (succsess && id == bookId) {
      CharInfo[] characters = LANRIDORCloud.ReadSheet<CharInfo>(bookId, "characters");
      charText.text = string.Empty;
      for (int i = 0; i < characters.Length; i++) {
        // Each line reads like "0 - Name (30) " followed by health in red rich text.
        charText.text += i + " - " + characters[i].name + " (" + characters[i].age + ") <color=red>" + characters[i].health + "</color>\n";
      }
    } else {
      charText.text = "Не удалось подключиться к облаку";
    }
  }

  public void UpdateData () {
    LANRIDORCloud.FetchBook(bookId, OnLoad);
  }

  public void Restart () {
    // Reloads the scene at build index 0.
    SceneManager.LoadScene(0);
  }

  [System.Serializable]
  public class CharInfo {
    public string name;
    public int age;
    public float health;
  }
}
