/*
 * Keeps two parallel arrays of ingredient objects whose active state marks which ingredients are
 * unlocked. Reset hides them all, UnlockIngredient(i) shows entry i in both arrays, and
 * GetIngredientData returns the active indices of the first array, such as [0, 2].
 */
using System.Collections.Generic;
using UnityEngine;

public class GazetteIngredientTable : MonoBehaviour
{
    public GameObject[] Ingredients;
    public GameObject[] Ingredients2;

    public void Reset()
    {
        foreach (GameObject p in Ingredients)
            p.SetActive(false);

        foreach (GameObject p in Ingredients2)
            p.SetActive(false);
    }

    public void UnlockIngredient(int i)
    {
        Ingredients[i].SetActive(true);
        Ingredients2[i].SetActive(true);
    }

    public int[] GetIngredientData()
    {
        List<int> tListElt = new List<int>();
        int iIngredient = 0;
        foreach (GameObject p in Ingredients)
        {
            if (p.activeSelf)
                tListElt.Add(iIngredient);

            iIngredient++;
        }

        return tListElt.ToArray();
    }
}
