/*
 * Turns a short left-button tap outside the UI into a world action. Update times the press,
 * raycasts on release and picks one hit. It then sends the Character toward a point on the Planet,
 * throws a spell at an object, or selects the object and calls its touch action. selected_GO is
 * shared state: AltarController reads it to tell whether the altar is the object the character was
 * sent to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ActionsManager : MonoBehaviour
{
    /// <summary>
    /// dest_point marks a ground target on the Planet surface; dest_point2 marks the surface point
    /// under a selected object.
    /// </summary>
    public GameObject dest_point;
    public GameObject dest_point2;
    public GameObject selected_GO;
    public GameObject Planet;
    public Character character_movement;
    public bool b_character_selected;

    /// <summary>
    /// Time of the last press that began outside the UI. A press over the UI leaves it unchanged,
    /// so that press's release usually comes too late to count as a tap.
    /// </summary>
    private float ini_action_time;


    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A press with no touch (a mouse) asks for the mouse pointer, -1.
            if (!EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1))
            {
                ini_action_time = Time.time;
            }
        }
        // A release counts as a tap only within 0.3 s of that press. For example, a press at 5.00
        // and a release at 5.25 give 0.25 and act, while a release at 5.40 does nothing.
        if (Input.GetMouseButtonUp(0) && (Time.time - ini_action_time) < 0.3f)
        {
            //Concurrent RayCast
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // The ray length is the camera-to-Planet-centre distance, so no hit beyond the
            // planet's centre is returned.
            RaycastHit[] results = Physics.RaycastAll(ray, (Vector3.Distance(Camera.main.transform.position, Planet.transform.position)));

            int n_collider = 0;
            // Hits 1000 units or more from the camera are never picked. Nearer ones replace the
            // current choice, so hits at 12 and 8 end with the one at 8.
            float n_minDist = 1000;
            GameObject clickedObject = null;

            Vector3 hitPoint = new Vector3();
            while (n_collider < results.Length)
            {
                // Hits on layer 4, the object named "Character" and anything tagged "No action"
                // are skipped entirely.
                if (results[n_collider].collider.gameObject.layer != 4 && ((results[n_collider].collider.gameObject).name) != "Character" && results[n_collider].collider.gameObject.tag != "No action")
                {
                    if (b_character_selected)
                    {
                        // With the character selected, a Pickable or layer-13 hit wins at once and
                        // ends the scan. RaycastAll returns hits in no set order, so this is the
                        // first such hit in the array, not necessarily the nearest.
                        if (results[n_collider].collider.gameObject.tag == "Pickable" || results[n_collider].collider.gameObject.layer == 13)
                        {
                            
                            clickedObject = results[n_collider].collider.gameObject;
                            hitPoint = results[n_collider].point;
                            break;
                        }
                         else if (Vector3.Distance(results[n_collider].point, Camera.main.transform.position) < n_minDist)
                        {
                        
                            clickedObject = results[n_collider].collider.gameObject;
                            hitPoint = results[n_collider].point;
                            n_minDist = Vector3.Distance(results[n_collider].point, Camera.main.transform.position);
                        }
                        
                    } else if (Vector3.Distance(results[n_collider].point, Camera.main.transform.position) < n_minDist)
                    {
                       
                        clickedObject = results[n_collider].collider.gameObject;
                        hitPoint = results[n_collider].point;
                        n_minDist = Vector3.Distance(results[n_collider].point, Camera.main.transform.position);
                    }
                }
                n_collider++;
            }

            if (clickedObject != null)
            {
                if (clickedObject.Equals(Planet) && b_character_selected)
                {
                    // A tap within 0.5 units of the character starts no walk.
                    if (Vector3.Distance(hitPoint, character_movement.transform.position) > 0.5f)
                    {
                        dest_point.transform.position = hitPoint;
                        character_movement.b_movement = true;
                        selected_GO = null;
                        // Facing along the normalized position points the marker outward from the
                        // world origin.
                        dest_point.transform.forward = (dest_point.transform.position).normalized;
                        dest_point.SetActive(true);
                        dest_point2.SetActive(false);
                    }
                 
                }
                else if (!clickedObject.Equals(Planet))
                {
                    selected_GO = clickedObject;
                    // The collider stays off until enableCollision turns it back on at the end of
                    // this frame.
                    selected_GO.GetComponent<Collider>().enabled = false;
                    StartCoroutine(enableCollision(selected_GO));
                    if (b_character_selected)
                    {
                        if ((MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_STAFF) && (clickedObject.layer == 13))
                        {
                            //---Throw a spell
                            dest_point.transform.position = character_movement.transform.position;
                            character_movement.b_movement = false;
                            dest_point.SetActive(false);
                            character_movement.stopCharacter();
                            //---
                            character_movement.throwSpell(clickedObject);
                        }
                        else
                        {
                            // The target is the object's direction from the origin, scaled to the
                            // planet surface. For example, an object at (0, 12, 0) with
                            // PLANET_RADIUS 5 and scale 2 gives (0, 10, 0).
                            dest_point.transform.position = selected_GO.transform.position.normalized * Params.PLANET_RADIUS * Planet.transform.localScale.x;
                            character_movement.b_movement = true;
                            dest_point.SetActive(false);

                            dest_point2.transform.position = dest_point.transform.position;
                            dest_point2.transform.forward = (dest_point2.transform.position).normalized;
                            dest_point2.SetActive(true);
                        }
                    }
                    else if (clickedObject.tag == "TouchElement")
                    {
                        clickedObject.GetComponent<ITouchableObject>().TouchAction();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits for the end of the frame, then re-enables the collider. The null check also skips an
    /// object destroyed meanwhile, since Unity's equality treats destroyed objects as null.
    /// </summary>
    IEnumerator enableCollision(GameObject collision)
    {
        yield return new WaitForEndOfFrame();
        if (collision != null)
        {
            collision.GetComponent<Collider>().enabled = true;
        }
    }
}
