/*
 * Contract each skate physics state exposes: jump, rotate toward a target, and report whether
 * touches are fixed.
 */
using UnityEngine;

public interface ISkate {
	void Jump();
	
	void Rotate(Quaternion newRotation);
	
	bool isTouchesFixed();
	
}
