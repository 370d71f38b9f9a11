using UnityEngine;

/// <summary>
/// ガチャのデッキ
/// </summary>
public class Deck : MonoBehaviour {

    private GameObject deckMesh;


	// Use this for initialization
	void Start () {
		
	}
	
}
