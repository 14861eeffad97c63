/*
 * Social media networks, with FACEBOOK as zero.
 */
using UnityEngine;

public enum SocialMediaEnum
{
    FACEBOOK,
    TWITTER
}
