/*
 * Lists three share targets, one general and two named services.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

public enum ShareType {GENERAL, FACEBOOK, TWITTER}
