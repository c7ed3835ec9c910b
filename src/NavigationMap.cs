/*
 * Builds a static list of decks, each grouping the stairs found standing on one Deck-tagged
 * object, by casting down from every Stairs-tagged object. Start clears the list first; calling
 * CreateMap again without clearing adds the stairs again to the decks already listed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NavigationMap : MonoBehaviour
{
    /// <summary>
    /// Static, so every script sees one shared list until Start clears it.
    /// </summary>
    public static List<Deck> decks = new List<Deck>();
    void Start()
    {
        decks.Clear();
        CreateMap();
    }

    public static void CreateMap()
    {
        GameObject[] stairGos = GameObject.FindGameObjectsWithTag("Stairs");
        foreach (GameObject stairGo in stairGos)
        {
            Stairs stair = stairGo.GetComponent<Stairs>();
            // Casts down from each stair to find the deck it stands on; only the nearest Deck hit
            // counts.
            RaycastHit[] hitGos = Physics.SphereCastAll(stair.transform.position, 5, Vector3.down, 64);
            // Sorting by distance makes the first Deck hit found the nearest one.
            Array.Sort(hitGos, (a, b) => a.distance.CompareTo(b.distance));
            for (int j = 0; j < hitGos.Length; j++)
            {
                if (hitGos[j].collider.gameObject.CompareTag("Deck"))
                {
                    GameObject deckGo = hitGos[j].collider.gameObject;
                    // The deck's length is taken from its x scale.
                    Deck deck = new Deck(deckGo.transform.position, deckGo.transform.localScale.x, deckGo);
                    int index = -1;
                    for (int i = 0; i < decks.Count; i++)
                    {
                        Deck d = decks[i];
                        // Decks match only when their positions are exactly equal, so each Deck
                        // object gives one entry however many stairs stand on it.
                        if (d.position.Equals(deck.position))
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index == -1)
                    {
                        decks.Add(deck);
                        index = decks.Count - 1;
                    }
                    // Deck is a struct, but its stairs list is a shared reference, so adding
                    // through the copy read from the list updates the stored deck.
                    decks[index].stairs.Add(stair);
                    break;
                }
            }
        }
        Debug.Log("Decks: "+ decks.Count);
    }

    public struct Deck
    {
        public List<Stairs> stairs;
        public Vector3 position;
        public float length;
        public GameObject realDeck;

        public Deck(Vector3 pos, float length, GameObject realDeck)
        {
            this.realDeck = realDeck;
            stairs = new List<Stairs>();
            position = pos;
            this.length = length;
        }
    }
}
