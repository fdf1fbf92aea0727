/*
 * Swings objectToRotate with a speed that grows or shrinks each frame by the two gravity rates,
 * chosen by the current angle and by the direction sign i. Each time the speed runs down to zero,
 * i flips and the swing reverses. The object is slerped toward a target kept 90 degrees ahead in
 * the current direction.
 */
using UnityEngine;

public class GravityPlatform : MonoBehaviour
{
    public float rotationGravityUp;
    public float rotationGravityDown;
        
    public float rotationSpeed = .01f;
    public GameObject objectToRotate;
    public int i = 1;

     private void Update()
         { 
             // Zero or negative speed reverses the direction and restarts the speed from 0.
             if (rotationSpeed <= 0)
             {
                 i = i * - 1;
                 rotationSpeed = 0;
                 print("*-1");
                
             }
             if (i == 1)
             {
                // localEulerAngles.z lies in 0 to 360, so z - 360 < -90 means z below 270. For
                // example, z = 200 gives -160 and takes the first branch.
                if (objectToRotate.transform.localEulerAngles.z - 360 < -90)
                 {
                     rotationSpeed = rotationSpeed - (rotationGravityDown * Time.deltaTime);
                    
                 }
                 else
                 {
                     rotationSpeed = rotationSpeed + (rotationGravityUp * Time.deltaTime);                    
                 }                
             
             }
           
             else
             {
                 if (objectToRotate.transform.localEulerAngles.z - 360 < -90)
                 {
                     rotationSpeed = rotationSpeed + (rotationGravityUp * Time.deltaTime);
                 }
                
                 else
                 {
                     rotationSpeed = rotationSpeed - (rotationGravityDown * Time.deltaTime);
                 }                           
             }
             
 
 
             // The target is the right axis times i, turned back by 90 degrees, so it always sits
             // 90 degrees from the current rotation. With that fixed gap, Slerp turns about 90 *
             // deltaTime * rotationSpeed degrees per frame; speed 1 at 60 fps gives about 1.5
             // degrees.
             Vector3 relative = objectToRotate.transform.right * i;
             Quaternion Target = Quaternion.AngleAxis(Mathf.Atan2(relative.y, relative.x)
                               * Mathf.Rad2Deg - 90f, Vector3.forward);
             objectToRotate.transform.rotation =Quaternion.Slerp(objectToRotate.transform.rotation, Target, Time.deltaTime * rotationSpeed);
             print(objectToRotate.transform.localEulerAngles.z - 360);
         }
}
