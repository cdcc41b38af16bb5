/*
 * Moves the animal each tick from moveDirection, where y drives forward and back and x drives
 * turning. FixedUpdate can also tilt the body to match the ground. Other abilities write
 * moveDirection and speedMultiplyer: Endurance reads the y axis and halves or doubles the
 * multiplier.
 */
using UnityEngine;

public class MoveAbility : PassiveAbility {

    public Vector3 moveDirection;
    public float moveSpeed = 1f;
    public float speedMultiplyer = 1f;
    public float hitSpeedMultiplyer = 1f;
    public float rotateSpeed = 90;
    public float maxUpCoefficient = 0.6f;
    public bool rotateToGround = false;
    public float maxMoveBackSpeed = 0.3f;
    public LayerMask layerMask;
    public LayerMask ObstakleLayerMask;
    public LayerMask moveRaycastMask;
    public Transform mouth;
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }
	
    void FixedUpdate ()
    {
        if (!rotateToGround)
            return;
        RaycastHit rHit;
        // The ray starts 0.2 units above the body and runs 2 units along its local down. If it
        // misses, the branch below retries along world down for 10 units and blends twice as fast.
        Ray ray = new Ray(this.animal.transform.position + 0.2f * animal.transform.up, -animal.transform.up);
		if(Physics.Raycast(ray, out rHit, 2f, layerMask, QueryTriggerInteraction.Ignore))
        {
            Vector3 newUp = Vector3.Lerp(animal.transform.up, rHit.normal, Time.deltaTime * 4);
            Vector3 newForward = Vector3.Lerp(animal.transform.forward,
                                                Vector3.Cross(animal.transform.right, rHit.normal),
                                                Time.deltaTime * 4);
	        if(playerAbility)
                maxUpCoefficient = 0.9f;


            // This caps how steeply forward may point upward; the player always uses 0.9.
            if(newForward.y > maxUpCoefficient) 
                newForward.y = maxUpCoefficient;
            
			
			animal.transform.LookAt(animal.transform.position + newForward, newUp);
			animal.transform.eulerAngles = animal.transform.eulerAngles.XY();
        }
		else
		{
			ray.direction = Vector3.down;
			if(Physics.Raycast(ray, out rHit, 10f, layerMask, QueryTriggerInteraction.Ignore))
			{
				Vector3 newUp = Vector3.Lerp(animal.transform.up, rHit.normal, Time.deltaTime * 8);
				Vector3 newForward = Vector3.Lerp(animal.transform.forward,
				                                  Vector3.Cross(animal.transform.right, rHit.normal),
				                                  Time.deltaTime * 8);
				if(playerAbility)
					maxUpCoefficient = 0.9f;





				if(newForward.y > maxUpCoefficient) 
					newForward.y = maxUpCoefficient;
				
				animal.transform.LookAt(animal.transform.position + newForward, newUp);
				animal.transform.eulerAngles = animal.transform.eulerAngles.XY();
			}

			animal.transform.eulerAngles = animal.transform.eulerAngles.YZ();
		}
    }
    public override void Act()
    {
        base.Act();
        // Backward input is damped first, so y = -1 becomes -0.3. Diagonal input is then
        // normalized, so (1, 1) becomes about (0.71, 0.71).
        if (moveDirection.y < 0)
            moveDirection.y *= maxMoveBackSpeed;
        if (moveDirection.magnitude > 1)
            moveDirection.Normalize();
        float  downSpeedMultiplyer = 1f;
		
		if(!playerAbility)
		{
			// Non-player animals slow down on slopes: a 45° tilt gives 0.5, flat ground gives 1,
			// and an upside-down body keeps 1.
			if(animal.transform.up.y >= 0)
				downSpeedMultiplyer = 1f - Vector3.Angle(Vector3.up, animal.transform.up) / 90f;
		}

        if (playerAbility)
        {
            RaycastHit hit;
            float speed = Mathf.Abs(moveDirection.x) + moveDirection.y;
            Ray rayForward = new Ray(animal.transform.position, transform.forward * speed);
            // For the player, any obstacle within this tick's travel distance sets
            // hitSpeedMultiplyer to 0, which stops both movement and turning. Non-player animals
            // keep whatever value is already set.
            if (Physics.SphereCast(rayForward, 1f, speed * moveSpeed * speedMultiplyer * refreshTime, ObstakleLayerMask))
                hitSpeedMultiplyer = 0f;
            else
                hitSpeedMultiplyer = 1f;
        }
        Ray ray = new Ray(transform.position + 0.3f * transform.up, transform.forward * moveDirection.y);
        Debug.DrawRay(ray.origin, ray.direction);
        // If something lies within 0.5 plus the current speed ahead, the animal creeps at 0.2 of
        // its speed and the slope factor is ignored.
        if (!Physics.SphereCast(ray, 0.1f, 0.5f + animal.rb.velocity.magnitude ,moveRaycastMask))
            animal.transform.position += animal.transform.forward * moveDirection.y * moveSpeed * speedMultiplyer * hitSpeedMultiplyer * refreshTime * downSpeedMultiplyer;
        else
            animal.transform.position += animal.transform.forward * moveDirection.y * moveSpeed * speedMultiplyer * hitSpeedMultiplyer * refreshTime * 0.2f;
        animal.transform.Rotate(new Vector3(0, moveDirection.x, 0) * rotateSpeed * refreshTime * hitSpeedMultiplyer);

        // The animator's moveForward value is eased toward y × speedMultiplyer at a rate of 12 ×
        // deltaTime, while rotate is set directly.
        float animSpeed = Mathf.Lerp(animal.animator.GetFloat("moveForward"), moveDirection.y * speedMultiplyer, Time.deltaTime * 12);
        animal.animator.SetFloat("moveForward", animSpeed);
        animal.animator.SetFloat("rotate", moveDirection.x);

    }
}
