/*
 * Moves a player around the sphere singleton. Position is an angle in degrees, and JumpPosition is
 * the height off the surface, measured outward or inward depending on Inside. Update wraps the
 * angle, integrates height under gravity, places and rotates the Player transform, then reads
 * input through Control when AllowControl is set. A dash made in the air adds downward speed. When
 * it lands, a Dash event goes out on EventBus with the side, the angle and the dash's starting
 * height, which SphereBoss checks against its damage spot.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class SphereMovement : MonoBehaviour
{
	public Transform Visuals;
	
	public KeyCode LeftKey;
	public KeyCode RightKey;
	public KeyCode JumpKey;
	public KeyCode DashKey;
	public KeyCode SwapKey;
	
	public bool Inside;
	
	public float Speed;
	public Transform Player;
	
	public float JumpForce;
	public float DashForce;

	[HideInInspector]
	public bool IsGrounded;
	[HideInInspector]
	public bool IsDashing;

	public bool AllowControl;
	public bool AllowSwap;

	public CinemachineImpulseSource DashImpulseSource;

	public UnityEvent OnGroundDash;
	public UnityEvent OnGroundDashBegin;
	public UnityEvent OnWarped;

	public Animator Animator;
	
	public float Position;
	private float JumpPosition;
	private float JumpSpeed;
	private bool IsMoving;
	private float DashPosition;
	private float Gravity = 19.62f;
	
	public SoundPlayer JumpSound;
	public SoundPlayer DashSound;
	public SoundPlayer SwapSound;
	/// <summary>
	/// Works only when grounded, so a jump cannot be repeated in the air. It sets the upward speed
	/// that Update then decays.
	/// </summary>
	public void Jump(float force)
	{
		if (!IsGrounded)
			return;

		JumpSpeed = force;
		IsGrounded = false;
		Animator.SetBool("Jumping", true);
		JumpSound?.Play();
	}

	/// <summary>
	/// Works only in the air and returns false on the ground. DashForce is subtracted from the
	/// current vertical speed, and DashPosition stores the height at that moment for the landing
	/// event.
	/// </summary>
	public bool Dash()
	{
		if (IsGrounded)
			return false;

		IsDashing = true;
		JumpSpeed -= DashForce;
		DashPosition = JumpPosition;
		
		Animator.SetBool("Jumping", false);
		Animator.SetTrigger("Dash");
		OnGroundDashBegin?.Invoke();
		DashSound?.Play();
		return true;
	}

	public void Move(Direction direction)
	{
		Visuals.localRotation = Quaternion.Euler(0, 90 * (direction == Direction.Left ? -1f : 1), 0);
		// The sign flips with both the side and the direction. With Speed 90, a 0.1 s frame and a
		// left move on the outside, Position drops by 9.
		Position += Time.deltaTime*Speed*(Inside ? 1 : -1)*(direction == Direction.Left ? 1 : -1);
		if (!IsMoving)
		{
			Animator.SetBool("Run", true);
		}
		IsMoving = true;
	}

	// Update is called once per frame
	void Update()
	{
		// Wraps by one step before the angle is turned into a vector. Exactly 360 is left as it
		// is.
		if (Position > 360)
			Position -= 360;
		else if (Position < 0)
			Position += 360;
		
		// An angle of 0 maps to (0,1,0) and 90 maps to (1,0,0).
		var worldPosition = new Vector3(Mathf.Sin(Position * Mathf.Deg2Rad), Mathf.Cos(Position * Mathf.Deg2Rad), 0);
		if (!IsGrounded)
		{
			JumpPosition += JumpSpeed * Time.deltaTime;
			JumpSpeed -= Gravity * Time.deltaTime;
			// Landing clamps height to 0. Only a landing that follows a dash raises the impulse
			// and the Dash event.
			if (JumpPosition <= 0f)
			{
				JumpPosition = 0f;
				IsGrounded = true;
				if (IsDashing)
				{
					OnGroundDash?.Invoke();
					DashImpulseSource.GenerateImpulseWithVelocity(worldPosition * (Inside ? -1 : 1));
					EventBus<DashEventType, DashEventData>.Invoke(DashEventType.Dash, new DashEventData{Inside = Inside, Position = Position, Height = DashPosition});

				}
				IsDashing = false;
				Animator.SetBool("Jumping", false);
			}
		}
		
		// The height is added to the radius on the outside and subtracted from it on the inside.
		Player.position = Singleton<Sphere>.Instance.Position + worldPosition * 
						  (Singleton<Sphere>.Instance.Radius + JumpPosition * (Inside ? -1 : 1));
		// Turning by -Position keeps the player upright against the surface, and the inside side
		// adds a half turn.
		Player.rotation = Quaternion.Euler(0, 0, -Position + (Inside ? 180 : 0));

		if (AllowControl)
		{
			Control();
		}
		else
		{
			if (IsMoving)
			{
				Animator.SetBool("Run", false);
				IsMoving = false;
			}
		}
	}

	/// <summary>
	/// Runs a full Update step, including input when control is allowed.
	/// </summary>
	public void ForceUpdate() => Update();

	private void Control()
	{
		if (Input.GetKey(LeftKey))
		{
			Move(Direction.Left);
		}
		else if (Input.GetKey(RightKey))
		{
			Move(Direction.Right);
		}
		else if (IsMoving)
		{
			Animator.SetBool("Run", false);
			IsMoving = false;
		}

		if (Input.GetKeyDown(JumpKey))
		{
			Jump(JumpForce);
		}
		if (Input.GetKeyDown(DashKey))
		{
			Dash();
		}
		// AllowSwap is off until WaveController.StartBoss sets it. Swapping flips the side, which
		// also flips the move direction, the height direction and the rotation.
		if (AllowSwap && Input.GetKeyDown(SwapKey))
		{
			Inside = !Inside;
			OnWarped?.Invoke();
			SwapSound?.Play();
		}
	}
	
	/// <summary>
	/// Uses the same angle-to-vector mapping as Update, so the boss's spot and the dash positions
	/// are comparable.
	/// </summary>
	public static Vector3 PositionToVector(float position) =>
		new Vector3(Mathf.Sin(position * Mathf.Deg2Rad), Mathf.Cos(position * Mathf.Deg2Rad), 0);
}
