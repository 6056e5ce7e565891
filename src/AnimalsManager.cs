/*
 * Spawns wild animals as children of this object. Every ANIMAL_INCURSION_TIME seconds a coroutine
 * adds a kiwi, provided the barn is enabled, no more than three animals already exist and
 * tree_seeds holds at least five children. IniAnimalsIncursion spawns one at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalsManager : MonoBehaviour
{
    public Transform tree_seeds;
    void Start()
    {
        StartCoroutine(AnimalsCheck());
    }

    IEnumerator AnimalsCheck()
    {
        while (true)
        {
            yield return new WaitForSeconds(Params.ANIMAL_INCURSION_TIME);
            if (AppPlayerPrefs.getValue("Barn_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" && transform.childCount <= 3 && tree_seeds.childCount >= 5)
                SpawnAnimal(AnimalController.ANIMAL_TYPE.KIWI);
        }
    }

    public void IniAnimalsIncursion()
    {
        List<AnimalController.ANIMAL_TYPE> allowed_types = new List<AnimalController.ANIMAL_TYPE>();
        allowed_types.Add(AnimalController.ANIMAL_TYPE.KIWI);
        // The list holds only KIWI, so the random pick always returns it.
        SpawnAnimal(allowed_types[Random.Range(0, allowed_types.Count)]);
    }

    void SpawnAnimal(AnimalController.ANIMAL_TYPE animal_type)
    {
        SpawnRandomAnimal(animal_type);
    }

    void SpawnRandomAnimal(AnimalController.ANIMAL_TYPE animal_type)
    {
        // The template is looked up by the enum's name, so KIWI loads the "KIWI" template.
        GameObject animal_clone = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(animal_type.ToString()));
        animal_clone.transform.SetParent(transform);
        // The scale is set before placement; setLevel is not called here, so the clone keeps its
        // prefab Level.
        animal_clone.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        animal_clone.GetComponent<AnimalController>().setRandomPosition();
    }

}
