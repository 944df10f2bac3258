/*
 * Each frame, updates per-enemy squared distances to the main camera and compass bearings, drops a
 * focus target that has moved too far away, and, when target select is pressed, moves the focus to
 * the next suitable enemy in index order.
 */
using UnityEngine;

public class PrepareUpdate : MonoBehaviour {   

    void Awake()
    {

    }

    void Update ()
    {
        int k;
        float dist;
        Vector3 P;
        Vector2 D;
        P.x = 0; P.y = 0; P.z = 0;
        // Enemy_Dist holds squared distances, so the sensor and weapon ranges compared with it act
        // on squared values. Dead enemies, and all enemies once the end screen shows, get 1e11 so
        // every range test fails.
        for (k = 0; k < Enemies.Enemy_number; k++)
        {
            if (Enemies.Enemy_health[k] >= 1 && !HUDMapDisplay.endscreen)
            {
                P = Enemies.Enemy_pos[k] - Camera.main.transform.position;
                dist = P.x * P.x + P.y * P.y + P.z * P.z;
                Enemies.Enemy_Dist[k] = dist;
                if (TN_Menu.Kompass_Mode > 0 && dist < PlayerMovement.PlayerSensorRange)
                {
                    D = new Vector2(P.x, P.z);
                    D.Normalize();
                    // The atan2 bearing in -π..π is mapped to 0..1: an enemy along +x gives 0.5
                    // and one along +z gives 0.75.
                    float zw = Mathf.Atan2(D.y, D.x);
                    Enemies.Enemy_Angle[k] = ((zw / 3.1415925f) + 1.0f) / 2.0f;
                }
            }
            else
            {
                Enemies.Enemy_Dist[k] = 100000000000.0f;
            }
        }


        if(Enemies.Enemy_Focus_id>=0)
        {
            // Focus is dropped beyond 360 units, which is a squared distance of 360 * 360.
            if(Enemies.Enemy_Dist[Enemies.Enemy_Focus_id]>360.0f*360.0f)
            { Enemies.Enemy_Focus_id = -1; }
        }

        if(PlayerMovement.select_target_pressed)
        {
            Vector3 Q;
            float dist_min;
            int focus_id;
            bool is_new_id = false;
            int l;

            // First pass: is any live enemy inside weapon range with a dot above 0.5 against the
            // horizontal part of the camera forward? If so, the search below is limited to weapon
            // range; otherwise it is limited to 360 units.
            k = 0;
            bool found_target = false;
            while(k<Enemies.Enemy_number && found_target==false)
            {
                if (Enemies.Enemy_health[k] >= 1 && Enemies.Enemy_Dist[k] <= PlayerMovement.PlayerWeaponRange)
                {
                    D = new Vector2(Enemies.Enemy_pos[k].x, Enemies.Enemy_pos[k].z)- new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.z);
                    D.Normalize();
                    Vector3 forward = Camera.main.transform.TransformDirection(Vector3.forward);
                    if(Vector2.Dot(D,(new Vector2(forward.x,forward.z)))>0.5f)
                    {
                        found_target = true;
                    }
                }
                k++;
            }

            if (found_target== false)
            {
                dist_min = 360.0f * 360.0f;
            }
            else
            {
                dist_min = PlayerMovement.PlayerWeaponRange;
            }

            focus_id = -1;
            P.x = 0.0f; P.y = 0; P.z = 0;
            // Every enemy is visited once, starting after the current focus and wrapping to 0. The
            // first live one closer than the limit whose point 1.4 above its position lies within
            // 60 degrees of the camera forward is taken. This gives the next candidate in order,
            // not the nearest, and -1 if none qualifies.
            k = Enemies.Enemy_Focus_id + 1;
            if (k == Enemies.Enemy_number) { k = 0; }
            l = 0;
            while(l<Enemies.Enemy_number && is_new_id==false)
            {
                if (Enemies.Enemy_health[k] >= 1)
                {
                    dist = Enemies.Enemy_Dist[k];
                    if (dist< dist_min)
                    {
                        Q = (Enemies.Enemy_pos[k] + new Vector3(0.0f, +1.4f, 0.0f));
                        P = (Q - Camera.main.transform.position); P.Normalize();
                        Vector3 forward = Camera.main.transform.TransformDirection(Vector3.forward);
                        if (Vector3.Dot(P, forward) > 0.5f)
                        {
                            dist_min = dist;
                            focus_id = k;
                            is_new_id = true;
                        }
                    }
                }
                l++;
                k++;
                if (k == Enemies.Enemy_number) { k = 0; }
            }

            Enemies.Enemy_Focus_id = focus_id;

        }
    }
}
