/*
 * Provides shared IEqualityComparer objects that can be handed to hash-based collections such as
 * Dictionary or HashSet in place of the default comparer. The outer class holds only static
 * properties, and each one forwards to its nested comparer's Instance method, which builds the
 * comparer on first use and returns that same object on every later call. GameObjects are matched
 * by their Unity instance ID, and values typed as System.Enum by runtime type plus int value.
 * Every other nested comparer uses its type's own == operator for Equals and the value's int cast
 * as the hash. The comparers keep no per-instance state, so one object can serve any number of
 * collections at once.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Has no instance members of its own. Callers reach a comparer through a static property such as
/// GHComparers.ClanRoleComparer and never need to construct anything.
/// </summary>
public class GHComparers
{
    /// <summary>
    /// Each read goes through Instance, so repeated reads return one and the same
    /// GameObjectComparer_Impl object.
    /// </summary>
    public static GHComparers.GameObjectComparer_Impl GameObjectComparer
    {
        get
        {
            return GHComparers.GameObjectComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Treats two GameObject references as equal when they report the same instance ID. The hash
    /// code below is that same ID, so objects that Equals accepts always hash alike, which the
    /// IEqualityComparer contract requires.
    /// </summary>
    public class GameObjectComparer_Impl : IEqualityComparer<GameObject>
    {
    	#region Singleton
    	/// <summary>
    	/// Private and static, so only Instance writes it. It stays null until the first call and
    	/// is never cleared afterwards.
    	/// </summary>
    	private static GHComparers.GameObjectComparer_Impl _instance = null;
    	/// <summary>
    	/// Lazy creation: the first call finds null and constructs the comparer, and every later
    	/// call skips straight to the return.
    	/// </summary>
    	public static GHComparers.GameObjectComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.GameObjectComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Calls GetInstanceID on both arguments without checking for null, so a null x or y throws
        /// NullReferenceException rather than returning false.
        /// </summary>
        public bool Equals(GameObject x, GameObject y) {
            return (x.GetInstanceID() == y.GetInstanceID());
        }

        /// <summary>
        /// The instance ID is used directly as the hash. Example: an object whose ID is 5120 hashes
        /// to 5120, and any reference Equals matches to it gives the same number.
        /// </summary>
        public int GetHashCode(GameObject obj) {
            return obj.GetInstanceID();
        }
    }

    /// <summary>
    /// Forwards to EnumComparer_Impl.Instance. This is the only comparer here that accepts values
    /// of more than one enum type.
    /// </summary>
    public static GHComparers.EnumComparer_Impl EnumComparer
    {
        get
        {
            return GHComparers.EnumComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Works on values typed as System.Enum, so boxed values of different enum types can share one
    /// dictionary. Every call therefore handles reference-typed arguments.
    /// </summary>
    public class EnumComparer_Impl : IEqualityComparer<Enum>
    {
    	#region Singleton
    	/// <summary>
    	/// Separate from the GameObject comparer's field; each nested class keeps its own static
    	/// singleton.
    	/// </summary>
    	private static GHComparers.EnumComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the single EnumComparer_Impl, creating it the first time only.
    	/// </summary>
    	public static GHComparers.EnumComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.EnumComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// The type test comes first, and &amp;&amp; stops there when the types differ, so the
        /// unboxing only runs on two values of the same enum type. Unboxing to int succeeds only
        /// when the enum's underlying type is int; any other underlying type throws
        /// InvalidCastException. A null x throws on GetType.
        /// </summary>
        public bool Equals(Enum x, Enum y) {
            // Example: two different enum types that both hold 3 fail the type test and compare
            // unequal, while the same enum type holding 3 and 3 compares equal.
            return (x.GetType().Equals(y.GetType()) && (int)(object)x == (int)(object)y);
        }

        /// <summary>
        /// Returns the int value without the type, so values from different enum types can share a
        /// hash (both 3 hash to 3). Equals still tells them apart, which the contract allows. It
        /// has the same int-underlying-type requirement as Equals.
        /// </summary>
        public int GetHashCode(Enum obj) {
            return (int)(object)obj;
        }
    }


    /// <summary>
    /// After the first read, reading this property never allocates, because Instance hands back the
    /// cached object.
    /// </summary>
    public static GHComparers.CalculatorActionsComparer_Impl CalculatorActionsComparer
    {
        get
        {
            return GHComparers.CalculatorActionsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Takes CalculatorActions values directly through the generic interface, so no argument is
    /// boxed the way the System.Enum comparer's arguments are.
    /// </summary>
    public class CalculatorActionsComparer_Impl : IEqualityComparer<CalculatorActions>
    {
    	#region Singleton
    	/// <summary>
    	/// Each nested comparer class declares its own static field, so this singleton is
    	/// independent of every other comparer's and is created only when this class is first asked
    	/// for it.
    	/// </summary>
    	private static GHComparers.CalculatorActionsComparer_Impl _instance = null;
    	public static GHComparers.CalculatorActionsComparer_Impl Instance ()
    	{		
    		// A plain null check with no lock. The first caller builds the object, and every
    		// caller after the field is set receives that same object.
    		if (_instance == null) {
                _instance = new GHComparers.CalculatorActionsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(CalculatorActions x, CalculatorActions y) {
            // Equality is whatever CalculatorActions' == operator decides. No range or validity
            // check is applied to either argument.
            return (x == y);
        }

        public int GetHashCode(CalculatorActions obj) {
            // For enum values, == and the int cast both read the underlying number, so values that
            // Equals accepts always share a hash. A value of 6 hashes to 6.
            return (int)obj;
        }
    }

    public static GHComparers.AccountStatusComparer_Impl AccountStatusComparer
    {
        get
        {
            return GHComparers.AccountStatusComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for AccountStatus keys. Equals and GetHashCode both work from the passed value
    /// alone and keep no per-call state, so one shared instance serves every collection.
    /// </summary>
    public class AccountStatusComparer_Impl : IEqualityComparer<AccountStatus>
    {
    	#region Singleton
    	private static GHComparers.AccountStatusComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the one AccountStatusComparer_Impl, constructing it only on the first call.
    	/// </summary>
    	public static GHComparers.AccountStatusComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.AccountStatusComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(AccountStatus x, AccountStatus y) {
            return (x == y);
        }

        /// <summary>
        /// Example: an AccountStatus that casts to 2 hashes to 2, the same number == looks at for
        /// an enum.
        /// </summary>
        public int GetHashCode(AccountStatus obj) {
            return (int)obj;
        }
    }

    /// <summary>
    /// Backed by CheaterStateComparer_Impl.Instance; the getter itself stores nothing.
    /// </summary>
    public static GHComparers.CheaterStateComparer_Impl CheaterStateComparer
    {
        get
        {
            return GHComparers.CheaterStateComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Pairs == with an int-cast hash, so two CheaterState enum values that are equal always land
    /// on the same hash.
    /// </summary>
    public class CheaterStateComparer_Impl : IEqualityComparer<CheaterState>
    {
    	#region Singleton
    	private static GHComparers.CheaterStateComparer_Impl _instance = null;
    	public static GHComparers.CheaterStateComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.CheaterStateComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Takes both arguments as CheaterState, so a comparison costs one == with no conversion or
        /// allocation.
        /// </summary>
        public bool Equals(CheaterState x, CheaterState y) {
            return (x == y);
        }

        public int GetHashCode(CheaterState obj) {
            return (int)obj;
        }
    }

    public static GHComparers.AchievementTypeComparer_Impl AchievementTypeComparer
    {
        get
        {
            return GHComparers.AchievementTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Gives AchievementType-keyed dictionaries and sets a comparer that compares with == instead
    /// of going through object.Equals.
    /// </summary>
    public class AchievementTypeComparer_Impl : IEqualityComparer<AchievementType>
    {
    	#region Singleton
    	private static GHComparers.AchievementTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Lazily built: _instance stays null until the first call, which creates and stores the
    	/// comparer.
    	/// </summary>
    	public static GHComparers.AchievementTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.AchievementTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(AchievementType x, AchievementType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: an AchievementType of 10 hashes to 10. Values that cast to different ints get
        /// different hashes.
        /// </summary>
        public int GetHashCode(AchievementType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.AchievementStatusComparer_Impl AchievementStatusComparer
    {
        get
        {
            return GHComparers.AchievementStatusComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Equality for AchievementStatus is plain value equality: two fields holding the same status
    /// compare equal wherever they came from.
    /// </summary>
    public class AchievementStatusComparer_Impl : IEqualityComparer<AchievementStatus>
    {
    	#region Singleton
    	private static GHComparers.AchievementStatusComparer_Impl _instance = null;
    	/// <summary>
    	/// Every call after the first returns the object the first call made, so reading
    	/// AchievementStatusComparer twice yields reference-equal objects.
    	/// </summary>
    	public static GHComparers.AchievementStatusComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.AchievementStatusComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(AchievementStatus x, AchievementStatus y) {
            return (x == y);
        }

        /// <summary>
        /// The value is not mixed or scaled: the hash is just the int cast, for example 0 for a
        /// value whose number is 0.
        /// </summary>
        public int GetHashCode(AchievementStatus obj) {
            return (int)obj;
        }
    }

    /// <summary>
    /// Static and argument-free, so every caller reads the same comparer.
    /// </summary>
    public static GHComparers.SkillStatusComparer_Impl SkillStatusComparer
    {
        get
        {
            return GHComparers.SkillStatusComparer_Impl.Instance();
        }
    }

    public class SkillStatusComparer_Impl : IEqualityComparer<SkillStatus>
    {
    	#region Singleton
    	private static GHComparers.SkillStatusComparer_Impl _instance = null;
    	public static GHComparers.SkillStatusComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.SkillStatusComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Returns true exactly when == does. Unlike the System.Enum comparer, there is no separate
        /// type check, because both parameters already have the SkillStatus type.
        /// </summary>
        public bool Equals(SkillStatus x, SkillStatus y) {
            return (x == y);
        }

        /// <summary>
        /// The hash is the int cast, so a SkillStatus of 3 hashes to 3.
        /// </summary>
        public int GetHashCode(SkillStatus obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ResourceTypeComparer_Impl ResourceTypeComparer
    {
        get
        {
            return GHComparers.ResourceTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Nothing here depends on which ResourceType values exist, so new values need no change in
    /// this class.
    /// </summary>
    public class ResourceTypeComparer_Impl : IEqualityComparer<ResourceType>
    {
    	#region Singleton
    	/// <summary>
    	/// Static, so it lives as long as the class is loaded and is shared by every user of
    	/// ResourceTypeComparer.
    	/// </summary>
    	private static GHComparers.ResourceTypeComparer_Impl _instance = null;
    	public static GHComparers.ResourceTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ResourceTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(ResourceType x, ResourceType y) {
            return (x == y);
        }

        /// <summary>
        /// A ResourceType that casts to 8 hashes to 8.
        /// </summary>
        public int GetHashCode(ResourceType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PurchaseTypeComparer_Impl PurchaseTypeComparer
    {
        get
        {
            return GHComparers.PurchaseTypeComparer_Impl.Instance();
        }
    }

    public class PurchaseTypeComparer_Impl : IEqualityComparer<PurchaseType>
    {
    	#region Singleton
    	private static GHComparers.PurchaseTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// The first call constructs and later calls return the stored PurchaseTypeComparer_Impl.
    	/// Nothing here replaces or resets it.
    	/// </summary>
    	public static GHComparers.PurchaseTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PurchaseTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Both sides are typed PurchaseType, so this check never sees a value of another type, as
        /// the System.Enum comparer can.
        /// </summary>
        public bool Equals(PurchaseType x, PurchaseType y) {
            return (x == y);
        }

        /// <summary>
        /// Two PurchaseType values that cast to 1 both hash to 1 and also pass Equals.
        /// </summary>
        public int GetHashCode(PurchaseType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.DiamondSourceTypeComparer_Impl DiamondSourceTypeComparer
    {
        get
        {
            return GHComparers.DiamondSourceTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Apart from the static singleton it has no fields, so sharing one instance across collections
    /// involves no instance state.
    /// </summary>
    public class DiamondSourceTypeComparer_Impl : IEqualityComparer<DiamondSourceType>
    {
    	#region Singleton
    	private static GHComparers.DiamondSourceTypeComparer_Impl _instance = null;
    	public static GHComparers.DiamondSourceTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DiamondSourceTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(DiamondSourceType x, DiamondSourceType y) {
            return (x == y);
        }

        /// <summary>
        /// For an enum type, == compares underlying numbers, so a DiamondSourceType cast from 99
        /// with no named member still equals itself and hashes to 99.
        /// </summary>
        public int GetHashCode(DiamondSourceType obj) {
            return (int)obj;
        }
    }

    /// <summary>
    /// Only forwards to Instance; the caching happens in the nested class.
    /// </summary>
    public static GHComparers.AudioGroupEnumComparer_Impl AudioGroupEnumComparer
    {
        get
        {
            return GHComparers.AudioGroupEnumComparer_Impl.Instance();
        }
    }

    public class AudioGroupEnumComparer_Impl : IEqualityComparer<AudioGroupEnum>
    {
    	#region Singleton
    	/// <summary>
    	/// Null until the first AudioGroupEnumComparer_Impl.Instance call.
    	/// </summary>
    	private static GHComparers.AudioGroupEnumComparer_Impl _instance = null;
    	public static GHComparers.AudioGroupEnumComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.AudioGroupEnumComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(AudioGroupEnum x, AudioGroupEnum y) {
            return (x == y);
        }

        /// <summary>
        /// An AudioGroupEnum value of 2 hashes to 2. The hash depends on nothing but the value.
        /// </summary>
        public int GetHashCode(AudioGroupEnum obj) {
            return (int)obj;
        }
    }

    public static GHComparers.SoundEnumComparer_Impl SoundEnumComparer
    {
        get
        {
            return GHComparers.SoundEnumComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Lets SoundEnum values act as hash keys, with equality decided by == alone.
    /// </summary>
    public class SoundEnumComparer_Impl : IEqualityComparer<SoundEnum>
    {
    	#region Singleton
    	private static GHComparers.SoundEnumComparer_Impl _instance = null;
    	/// <summary>
    	/// Check-then-create: once _instance is set, this method allocates nothing.
    	/// </summary>
    	public static GHComparers.SoundEnumComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.SoundEnumComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(SoundEnum x, SoundEnum y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a SoundEnum that casts to 15 hashes to 15.
        /// </summary>
        public int GetHashCode(SoundEnum obj) {
            return (int)obj;
        }
    }

    public static GHComparers.MusicEnumComparer_Impl MusicEnumComparer
    {
        get
        {
            return GHComparers.MusicEnumComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Same shape as the SoundEnum comparer but typed for MusicEnum. The two cannot be swapped,
    /// because an IEqualityComparer&lt;SoundEnum&gt; does not compile where
    /// IEqualityComparer&lt;MusicEnum&gt; is expected.
    /// </summary>
    public class MusicEnumComparer_Impl : IEqualityComparer<MusicEnum>
    {
    	#region Singleton
    	private static GHComparers.MusicEnumComparer_Impl _instance = null;
    	public static GHComparers.MusicEnumComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.MusicEnumComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(MusicEnum x, MusicEnum y) {
            return (x == y);
        }

        /// <summary>
        /// A MusicEnum of 4 hashes to 4, which agrees with Equals.
        /// </summary>
        public int GetHashCode(MusicEnum obj) {
            return (int)obj;
        }
    }

    /// <summary>
    /// Reads through to AudioLevelComparer_Impl.Instance each time; the result is cached there, not
    /// here.
    /// </summary>
    public static GHComparers.AudioLevelComparer_Impl AudioLevelComparer
    {
        get
        {
            return GHComparers.AudioLevelComparer_Impl.Instance();
        }
    }

    public class AudioLevelComparer_Impl : IEqualityComparer<AudioLevel>
    {
    	#region Singleton
    	private static GHComparers.AudioLevelComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the cached AudioLevelComparer_Impl, making one on first use.
    	/// </summary>
    	public static GHComparers.AudioLevelComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.AudioLevelComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(AudioLevel x, AudioLevel y) {
            return (x == y);
        }

        /// <summary>
        /// With the value itself as hash, an AudioLevel casting to 0 hashes to 0 and one casting to
        /// 1 hashes to 1, so neighbouring values never share a hash.
        /// </summary>
        public int GetHashCode(AudioLevel obj) {
            return (int)obj;
        }
    }

    public static GHComparers.AvatarUnlockTypeComparer_Impl AvatarUnlockTypeComparer
    {
        get
        {
            return GHComparers.AvatarUnlockTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Equality and hashing read only the value passed in, so the same inputs give the same results
    /// on every call.
    /// </summary>
    public class AvatarUnlockTypeComparer_Impl : IEqualityComparer<AvatarUnlockType>
    {
    	#region Singleton
    	private static GHComparers.AvatarUnlockTypeComparer_Impl _instance = null;
    	public static GHComparers.AvatarUnlockTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                // Runs at most once per check that finds _instance null; after that the stored
                // object is reused.
                _instance = new GHComparers.AvatarUnlockTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(AvatarUnlockType x, AvatarUnlockType y) {
            return (x == y);
        }

        /// <summary>
        /// For example, an AvatarUnlockType that casts to 7 hashes to 7.
        /// </summary>
        public int GetHashCode(AvatarUnlockType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ChestAnimationsComparer_Impl ChestAnimationsComparer
    {
        get
        {
            return GHComparers.ChestAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for ChestAnimations values, used wherever a collection needs == semantics for that
    /// type.
    /// </summary>
    public class ChestAnimationsComparer_Impl : IEqualityComparer<ChestAnimations>
    {
    	#region Singleton
    	/// <summary>
    	/// Private, so callers can only reach it through Instance or the ChestAnimationsComparer
    	/// property.
    	/// </summary>
    	private static GHComparers.ChestAnimationsComparer_Impl _instance = null;
    	public static GHComparers.ChestAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ChestAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(ChestAnimations x, ChestAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// A ChestAnimations value of 5 hashes to 5, and any value == to it casts to 5 as well when
        /// the type is an enum.
        /// </summary>
        public int GetHashCode(ChestAnimations obj) {
            return (int)obj;
        }
    }

    /// <summary>
    /// Entry point for ClanRole comparisons; it does no work beyond calling Instance.
    /// </summary>
    public static GHComparers.ClanRoleComparer_Impl ClanRoleComparer
    {
        get
        {
            return GHComparers.ClanRoleComparer_Impl.Instance();
        }
    }

    public class ClanRoleComparer_Impl : IEqualityComparer<ClanRole>
    {
    	#region Singleton
    	private static GHComparers.ClanRoleComparer_Impl _instance = null;
    	public static GHComparers.ClanRoleComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ClanRoleComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Returns false for any two ClanRole values that differ under ==. Nothing is looked up.
        /// </summary>
        public bool Equals(ClanRole x, ClanRole y) {
            return (x == y);
        }

        /// <summary>
        /// Example: ClanRole values casting to 1 and 2 hash to 1 and 2 respectively.
        /// </summary>
        public int GetHashCode(ClanRole obj) {
            return (int)obj;
        }
    }

    public static GHComparers.DungeonMonsterAnimationsComparer_Impl DungeonMonsterAnimationsComparer
    {
        get
        {
            return GHComparers.DungeonMonsterAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Typed for DungeonMonsterAnimations. Its Equals and GetHashCode must stay in step, because
    /// the hash is only valid while == and the int cast agree.
    /// </summary>
    public class DungeonMonsterAnimationsComparer_Impl : IEqualityComparer<DungeonMonsterAnimations>
    {
    	#region Singleton
    	private static GHComparers.DungeonMonsterAnimationsComparer_Impl _instance = null;
    	/// <summary>
    	/// The same comparer object is returned on every call after the first.
    	/// </summary>
    	public static GHComparers.DungeonMonsterAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DungeonMonsterAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(DungeonMonsterAnimations x, DungeonMonsterAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// A DungeonMonsterAnimations value of 12 hashes to 12.
        /// </summary>
        public int GetHashCode(DungeonMonsterAnimations obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ShadowHeroAnimationsComparer_Impl ShadowHeroAnimationsComparer
    {
        get
        {
            return GHComparers.ShadowHeroAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Same == and int-cast pairing, typed for ShadowHeroAnimations so it can only be passed where
    /// that type is keyed.
    /// </summary>
    public class ShadowHeroAnimationsComparer_Impl : IEqualityComparer<ShadowHeroAnimations>
    {
    	#region Singleton
    	private static GHComparers.ShadowHeroAnimationsComparer_Impl _instance = null;
    	public static GHComparers.ShadowHeroAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                // Runs only on the first call, when _instance is still null.
                _instance = new GHComparers.ShadowHeroAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(ShadowHeroAnimations x, ShadowHeroAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// The hash is the raw int value, for example 3 for a value casting to 3.
        /// </summary>
        public int GetHashCode(ShadowHeroAnimations obj) {
            return (int)obj;
        }
    }

    public static GHComparers.DailyRewardPrizeTypeComparer_Impl DailyRewardPrizeTypeComparer
    {
        get
        {
            return GHComparers.DailyRewardPrizeTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for DailyRewardPrizeType keys in hash collections.
    /// </summary>
    public class DailyRewardPrizeTypeComparer_Impl : IEqualityComparer<DailyRewardPrizeType>
    {
    	#region Singleton
    	private static GHComparers.DailyRewardPrizeTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the stored DailyRewardPrizeTypeComparer_Impl, creating it only when none exists
    	/// yet.
    	/// </summary>
    	public static GHComparers.DailyRewardPrizeTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DailyRewardPrizeTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Plain == on the two DailyRewardPrizeType arguments; argument order does not affect the
        /// result.
        /// </summary>
        public bool Equals(DailyRewardPrizeType x, DailyRewardPrizeType y) {
            return (x == y);
        }

        public int GetHashCode(DailyRewardPrizeType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.DailyRewardStateComparer_Impl DailyRewardStateComparer
    {
        get
        {
            return GHComparers.DailyRewardStateComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Equality for DailyRewardState values, with the value's int cast as hash.
    /// </summary>
    public class DailyRewardStateComparer_Impl : IEqualityComparer<DailyRewardState>
    {
    	#region Singleton
    	/// <summary>
    	/// Holds the one DailyRewardStateComparer_Impl once it has been created.
    	/// </summary>
    	private static GHComparers.DailyRewardStateComparer_Impl _instance = null;
    	public static GHComparers.DailyRewardStateComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DailyRewardStateComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(DailyRewardState x, DailyRewardState y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a DailyRewardState casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(DailyRewardState obj) {
            return (int)obj;
        }
    }

    /// <summary>
    /// Returns the shared DroppedItemType comparer.
    /// </summary>
    public static GHComparers.DroppedItemTypeComparer_Impl DroppedItemTypeComparer
    {
        get
        {
            return GHComparers.DroppedItemTypeComparer_Impl.Instance();
        }
    }

    public class DroppedItemTypeComparer_Impl : IEqualityComparer<DroppedItemType>
    {
    	#region Singleton
    	private static GHComparers.DroppedItemTypeComparer_Impl _instance = null;
    	public static GHComparers.DroppedItemTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DroppedItemTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// DroppedItemType values are equal exactly when == says so; there is no fallback
        /// comparison.
        /// </summary>
        public bool Equals(DroppedItemType x, DroppedItemType y) {
            return (x == y);
        }

        /// <summary>
        /// A DroppedItemType of 9 hashes to 9.
        /// </summary>
        public int GetHashCode(DroppedItemType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.EquipmentDropAnimationsComparer_Impl EquipmentDropAnimationsComparer
    {
        get
        {
            return GHComparers.EquipmentDropAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Typed for EquipmentDropAnimations. Passing it to a HashSet&lt;EquipmentDropAnimations&gt;
    /// makes membership checks use == and the int cast.
    /// </summary>
    public class EquipmentDropAnimationsComparer_Impl : IEqualityComparer<EquipmentDropAnimations>
    {
    	#region Singleton
    	private static GHComparers.EquipmentDropAnimationsComparer_Impl _instance = null;
    	/// <summary>
    	/// First use creates and stores the comparer; later uses return it.
    	/// </summary>
    	public static GHComparers.EquipmentDropAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.EquipmentDropAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(EquipmentDropAnimations x, EquipmentDropAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// The int cast is returned unchanged as the hash, so 4 hashes to 4.
        /// </summary>
        public int GetHashCode(EquipmentDropAnimations obj) {
            return (int)obj;
        }
    }

    public static GHComparers.FairyRewardComparer_Impl FairyRewardComparer
    {
        get
        {
            return GHComparers.FairyRewardComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for FairyReward values.
    /// </summary>
    public class FairyRewardComparer_Impl : IEqualityComparer<FairyReward>
    {
    	#region Singleton
    	/// <summary>
    	/// Static, one per nested class, so the FairyReward comparer never shares storage with the
    	/// FairyAnimations or FairyState comparers.
    	/// </summary>
    	private static GHComparers.FairyRewardComparer_Impl _instance = null;
    	public static GHComparers.FairyRewardComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.FairyRewardComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(FairyReward x, FairyReward y) {
            return (x == y);
        }

        /// <summary>
        /// A FairyReward casting to 6 hashes to 6.
        /// </summary>
        public int GetHashCode(FairyReward obj) {
            return (int)obj;
        }
    }

    public static GHComparers.FairyAnimationsComparer_Impl FairyAnimationsComparer
    {
        get
        {
            return GHComparers.FairyAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Same pattern typed for FairyAnimations; it cannot be mixed up with the FairyReward comparer
    /// at compile time.
    /// </summary>
    public class FairyAnimationsComparer_Impl : IEqualityComparer<FairyAnimations>
    {
    	#region Singleton
    	private static GHComparers.FairyAnimationsComparer_Impl _instance = null;
    	public static GHComparers.FairyAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.FairyAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// The two arguments are equal only if == on FairyAnimations returns true.
        /// </summary>
        public bool Equals(FairyAnimations x, FairyAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// Example: 0 hashes to 0 and 1 hashes to 1.
        /// </summary>
        public int GetHashCode(FairyAnimations obj) {
            return (int)obj;
        }
    }

    public static GHComparers.FairyStateComparer_Impl FairyStateComparer
    {
        get
        {
            return GHComparers.FairyStateComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for FairyState keys.
    /// </summary>
    public class FairyStateComparer_Impl : IEqualityComparer<FairyState>
    {
    	#region Singleton
    	private static GHComparers.FairyStateComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the existing FairyStateComparer_Impl or creates it on the first call.
    	/// </summary>
    	public static GHComparers.FairyStateComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.FairyStateComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(FairyState x, FairyState y) {
            return (x == y);
        }

        /// <summary>
        /// A FairyState casting to 3 hashes to 3, matching what Equals compares for an enum.
        /// </summary>
        public int GetHashCode(FairyState obj) {
            return (int)obj;
        }
    }

    /// <summary>
    /// Shared DeviceType comparer obtained through Instance.
    /// </summary>
    public static GHComparers.DeviceTypeComparer_Impl DeviceTypeComparer
    {
        get
        {
            return GHComparers.DeviceTypeComparer_Impl.Instance();
        }
    }

    public class DeviceTypeComparer_Impl : IEqualityComparer<DeviceType>
    {
    	#region Singleton
    	private static GHComparers.DeviceTypeComparer_Impl _instance = null;
    	public static GHComparers.DeviceTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DeviceTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// DeviceType equality is the type's == operator with no extra checks.
        /// </summary>
        public bool Equals(DeviceType x, DeviceType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a DeviceType of 1 hashes to 1.
        /// </summary>
        public int GetHashCode(DeviceType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.SoundLevelComparer_Impl SoundLevelComparer
    {
        get
        {
            return GHComparers.SoundLevelComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Typed for SoundLevel, which is a type separate from AudioLevel, so each needs its own
    /// comparer class.
    /// </summary>
    public class SoundLevelComparer_Impl : IEqualityComparer<SoundLevel>
    {
    	#region Singleton
    	private static GHComparers.SoundLevelComparer_Impl _instance = null;
    	/// <summary>
    	/// Lazily creates the SoundLevel comparer and then keeps returning it.
    	/// </summary>
    	public static GHComparers.SoundLevelComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.SoundLevelComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(SoundLevel x, SoundLevel y) {
            return (x == y);
        }

        /// <summary>
        /// A SoundLevel casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(SoundLevel obj) {
            return (int)obj;
        }
    }

    public static GHComparers.BonusTypeComparer_Impl BonusTypeComparer
    {
        get
        {
            return GHComparers.BonusTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for BonusType values used as keys.
    /// </summary>
    public class BonusTypeComparer_Impl : IEqualityComparer<BonusType>
    {
    	#region Singleton
    	/// <summary>
    	/// Written only by Instance, which sets it once.
    	/// </summary>
    	private static GHComparers.BonusTypeComparer_Impl _instance = null;
    	public static GHComparers.BonusTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.BonusTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(BonusType x, BonusType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a BonusType of 11 hashes to 11.
        /// </summary>
        public int GetHashCode(BonusType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.UpgradeAmountComparer_Impl UpgradeAmountComparer
    {
        get
        {
            return GHComparers.UpgradeAmountComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for UpgradeAmount. Equality is ==, and the hash is the int cast of the value.
    /// </summary>
    public class UpgradeAmountComparer_Impl : IEqualityComparer<UpgradeAmount>
    {
    	#region Singleton
    	private static GHComparers.UpgradeAmountComparer_Impl _instance = null;
    	/// <summary>
    	/// First call allocates; every later call returns the same UpgradeAmountComparer_Impl.
    	/// </summary>
    	public static GHComparers.UpgradeAmountComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.UpgradeAmountComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(UpgradeAmount x, UpgradeAmount y) {
            return (x == y);
        }

        /// <summary>
        /// An UpgradeAmount casting to 10 hashes to 10. If the type is an enum, that is its
        /// underlying number, not any amount stored elsewhere.
        /// </summary>
        public int GetHashCode(UpgradeAmount obj) {
            return (int)obj;
        }
    }

    public static GHComparers.QTEStateComparer_Impl QTEStateComparer
    {
        get
        {
            return GHComparers.QTEStateComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for QTEState values.
    /// </summary>
    public class QTEStateComparer_Impl : IEqualityComparer<QTEState>
    {
    	#region Singleton
    	private static GHComparers.QTEStateComparer_Impl _instance = null;
    	public static GHComparers.QTEStateComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.QTEStateComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// QTEState equality is decided by == alone.
        /// </summary>
        public bool Equals(QTEState x, QTEState y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a QTEState casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(QTEState obj) {
            return (int)obj;
        }
    }

    public static GHComparers.QTETypeComparer_Impl QTETypeComparer
    {
        get
        {
            return GHComparers.QTETypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Typed for QTEType, which is separate from QTEState, so each has its own singleton.
    /// </summary>
    public class QTETypeComparer_Impl : IEqualityComparer<QTEType>
    {
    	#region Singleton
    	/// <summary>
    	/// Stays null until the first QTETypeComparer_Impl.Instance call.
    	/// </summary>
    	private static GHComparers.QTETypeComparer_Impl _instance = null;
    	public static GHComparers.QTETypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.QTETypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(QTEType x, QTEType y) {
            return (x == y);
        }

        /// <summary>
        /// A QTEType of 1 hashes to 1.
        /// </summary>
        public int GetHashCode(QTEType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.EquipmentActionComparer_Impl EquipmentActionComparer
    {
        get
        {
            return GHComparers.EquipmentActionComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for EquipmentAction keys.
    /// </summary>
    public class EquipmentActionComparer_Impl : IEqualityComparer<EquipmentAction>
    {
    	#region Singleton
    	private static GHComparers.EquipmentActionComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the cached EquipmentActionComparer_Impl, building it on first use.
    	/// </summary>
    	public static GHComparers.EquipmentActionComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.EquipmentActionComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(EquipmentAction x, EquipmentAction y) {
            return (x == y);
        }

        /// <summary>
        /// Example: an EquipmentAction casting to 3 hashes to 3.
        /// </summary>
        public int GetHashCode(EquipmentAction obj) {
            return (int)obj;
        }
    }

    public static GHComparers.EquipmentCategoryComparer_Impl EquipmentCategoryComparer
    {
        get
        {
            return GHComparers.EquipmentCategoryComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for EquipmentCategory values. Like the others it is stateless apart from its static
    /// singleton.
    /// </summary>
    public class EquipmentCategoryComparer_Impl : IEqualityComparer<EquipmentCategory>
    {
    	#region Singleton
    	private static GHComparers.EquipmentCategoryComparer_Impl _instance = null;
    	public static GHComparers.EquipmentCategoryComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.EquipmentCategoryComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Two EquipmentCategory values match only when == holds between them.
        /// </summary>
        public bool Equals(EquipmentCategory x, EquipmentCategory y) {
            return (x == y);
        }

        /// <summary>
        /// An EquipmentCategory of 5 hashes to 5.
        /// </summary>
        public int GetHashCode(EquipmentCategory obj) {
            return (int)obj;
        }
    }

    public static GHComparers.EquipmentIDComparer_Impl EquipmentIDComparer
    {
        get
        {
            return GHComparers.EquipmentIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for EquipmentID keys. When many distinct IDs are stored, each one that casts to a
    /// different int gets its own hash.
    /// </summary>
    public class EquipmentIDComparer_Impl : IEqualityComparer<EquipmentID>
    {
    	#region Singleton
    	/// <summary>
    	/// Static, so the EquipmentID comparer is created once and then reused.
    	/// </summary>
    	private static GHComparers.EquipmentIDComparer_Impl _instance = null;
    	public static GHComparers.EquipmentIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.EquipmentIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(EquipmentID x, EquipmentID y) {
            return (x == y);
        }

        /// <summary>
        /// Example: EquipmentID values casting to 100 and 101 hash to 100 and 101.
        /// </summary>
        public int GetHashCode(EquipmentID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.BackgroundTypeComparer_Impl BackgroundTypeComparer
    {
        get
        {
            return GHComparers.BackgroundTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for BackgroundType values.
    /// </summary>
    public class BackgroundTypeComparer_Impl : IEqualityComparer<BackgroundType>
    {
    	#region Singleton
    	private static GHComparers.BackgroundTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the single BackgroundTypeComparer_Impl, creating it if _instance is null.
    	/// </summary>
    	public static GHComparers.BackgroundTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.BackgroundTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(BackgroundType x, BackgroundType y) {
            return (x == y);
        }

        /// <summary>
        /// A BackgroundType casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(BackgroundType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.MonsterTypeComparer_Impl MonsterTypeComparer
    {
        get
        {
            return GHComparers.MonsterTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for MonsterType keys.
    /// </summary>
    public class MonsterTypeComparer_Impl : IEqualityComparer<MonsterType>
    {
    	#region Singleton
    	private static GHComparers.MonsterTypeComparer_Impl _instance = null;
    	public static GHComparers.MonsterTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.MonsterTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// == on MonsterType decides equality; the order of x and y makes no difference.
        /// </summary>
        public bool Equals(MonsterType x, MonsterType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a MonsterType of 4 hashes to 4.
        /// </summary>
        public int GetHashCode(MonsterType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.MonsterPositionComparer_Impl MonsterPositionComparer
    {
        get
        {
            return GHComparers.MonsterPositionComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Typed for MonsterPosition and kept apart from the MonsterType and MonsterClass comparers by
    /// its generic argument.
    /// </summary>
    public class MonsterPositionComparer_Impl : IEqualityComparer<MonsterPosition>
    {
    	#region Singleton
    	private static GHComparers.MonsterPositionComparer_Impl _instance = null;
    	/// <summary>
    	/// Lazily creates the MonsterPosition comparer once.
    	/// </summary>
    	public static GHComparers.MonsterPositionComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.MonsterPositionComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(MonsterPosition x, MonsterPosition y) {
            return (x == y);
        }

        /// <summary>
        /// A MonsterPosition casting to 1 hashes to 1.
        /// </summary>
        public int GetHashCode(MonsterPosition obj) {
            return (int)obj;
        }
    }

    public static GHComparers.MonsterClassComparer_Impl MonsterClassComparer
    {
        get
        {
            return GHComparers.MonsterClassComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for MonsterClass values.
    /// </summary>
    public class MonsterClassComparer_Impl : IEqualityComparer<MonsterClass>
    {
    	#region Singleton
    	/// <summary>
    	/// Holds the MonsterClass comparer after its first creation.
    	/// </summary>
    	private static GHComparers.MonsterClassComparer_Impl _instance = null;
    	public static GHComparers.MonsterClassComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.MonsterClassComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(MonsterClass x, MonsterClass y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a MonsterClass of 3 hashes to 3.
        /// </summary>
        public int GetHashCode(MonsterClass obj) {
            return (int)obj;
        }
    }

    public static GHComparers.CharacterTypeComparer_Impl CharacterTypeComparer
    {
        get
        {
            return GHComparers.CharacterTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for CharacterType keys.
    /// </summary>
    public class CharacterTypeComparer_Impl : IEqualityComparer<CharacterType>
    {
    	#region Singleton
    	private static GHComparers.CharacterTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the shared CharacterTypeComparer_Impl, making it on first call.
    	/// </summary>
    	public static GHComparers.CharacterTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.CharacterTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(CharacterType x, CharacterType y) {
            return (x == y);
        }

        /// <summary>
        /// A CharacterType casting to 0 hashes to 0.
        /// </summary>
        public int GetHashCode(CharacterType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PlatformPositionComparer_Impl PlatformPositionComparer
    {
        get
        {
            return GHComparers.PlatformPositionComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for PlatformPosition values.
    /// </summary>
    public class PlatformPositionComparer_Impl : IEqualityComparer<PlatformPosition>
    {
    	#region Singleton
    	private static GHComparers.PlatformPositionComparer_Impl _instance = null;
    	public static GHComparers.PlatformPositionComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PlatformPositionComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Equality is the PlatformPosition == operator, with no tolerance or range handling.
        /// </summary>
        public bool Equals(PlatformPosition x, PlatformPosition y) {
            return (x == y);
        }

        /// <summary>
        /// Example: 2 hashes to 2.
        /// </summary>
        public int GetHashCode(PlatformPosition obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ActiveSkillIDComparer_Impl ActiveSkillIDComparer
    {
        get
        {
            return GHComparers.ActiveSkillIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for ActiveSkillID keys.
    /// </summary>
    public class ActiveSkillIDComparer_Impl : IEqualityComparer<ActiveSkillID>
    {
    	#region Singleton
    	private static GHComparers.ActiveSkillIDComparer_Impl _instance = null;
    	/// <summary>
    	/// Creates the ActiveSkillID comparer once and returns it thereafter.
    	/// </summary>
    	public static GHComparers.ActiveSkillIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ActiveSkillIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(ActiveSkillID x, ActiveSkillID y) {
            return (x == y);
        }

        /// <summary>
        /// An ActiveSkillID casting to 6 hashes to 6.
        /// </summary>
        public int GetHashCode(ActiveSkillID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.HelperTypeComparer_Impl HelperTypeComparer
    {
        get
        {
            return GHComparers.HelperTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for HelperType values.
    /// </summary>
    public class HelperTypeComparer_Impl : IEqualityComparer<HelperType>
    {
    	#region Singleton
    	/// <summary>
    	/// Set once by Instance and read by every later call.
    	/// </summary>
    	private static GHComparers.HelperTypeComparer_Impl _instance = null;
    	public static GHComparers.HelperTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.HelperTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(HelperType x, HelperType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a HelperType of 1 hashes to 1.
        /// </summary>
        public int GetHashCode(HelperType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.HelperAnimationComparer_Impl HelperAnimationComparer
    {
        get
        {
            return GHComparers.HelperAnimationComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for HelperAnimation keys, separate from HelperType and HelperID by its generic
    /// argument.
    /// </summary>
    public class HelperAnimationComparer_Impl : IEqualityComparer<HelperAnimation>
    {
    	#region Singleton
    	private static GHComparers.HelperAnimationComparer_Impl _instance = null;
    	public static GHComparers.HelperAnimationComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.HelperAnimationComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Two HelperAnimation values are equal exactly when == returns true.
        /// </summary>
        public bool Equals(HelperAnimation x, HelperAnimation y) {
            return (x == y);
        }

        /// <summary>
        /// A HelperAnimation casting to 8 hashes to 8.
        /// </summary>
        public int GetHashCode(HelperAnimation obj) {
            return (int)obj;
        }
    }

    public static GHComparers.HelperIDComparer_Impl HelperIDComparer
    {
        get
        {
            return GHComparers.HelperIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for HelperID values.
    /// </summary>
    public class HelperIDComparer_Impl : IEqualityComparer<HelperID>
    {
    	#region Singleton
    	private static GHComparers.HelperIDComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the stored HelperIDComparer_Impl or creates it if none exists.
    	/// </summary>
    	public static GHComparers.HelperIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.HelperIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(HelperID x, HelperID y) {
            return (x == y);
        }

        /// <summary>
        /// Example: HelperID values casting to 20 and 21 hash to 20 and 21.
        /// </summary>
        public int GetHashCode(HelperID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PetIDComparer_Impl PetIDComparer
    {
        get
        {
            return GHComparers.PetIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for PetID keys.
    /// </summary>
    public class PetIDComparer_Impl : IEqualityComparer<PetID>
    {
    	#region Singleton
    	/// <summary>
    	/// Null until the PetID comparer is first requested.
    	/// </summary>
    	private static GHComparers.PetIDComparer_Impl _instance = null;
    	public static GHComparers.PetIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PetIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(PetID x, PetID y) {
            return (x == y);
        }

        /// <summary>
        /// A PetID casting to 3 hashes to 3.
        /// </summary>
        public int GetHashCode(PetID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PerkIDComparer_Impl PerkIDComparer
    {
        get
        {
            return GHComparers.PerkIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for PerkID values.
    /// </summary>
    public class PerkIDComparer_Impl : IEqualityComparer<PerkID>
    {
    	#region Singleton
    	private static GHComparers.PerkIDComparer_Impl _instance = null;
    	public static GHComparers.PerkIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PerkIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// PerkID equality is == only.
        /// </summary>
        public bool Equals(PerkID x, PerkID y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a PerkID of 12 hashes to 12.
        /// </summary>
        public int GetHashCode(PerkID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.DamageTypeComparer_Impl DamageTypeComparer
    {
        get
        {
            return GHComparers.DamageTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for DamageType keys.
    /// </summary>
    public class DamageTypeComparer_Impl : IEqualityComparer<DamageType>
    {
    	#region Singleton
    	private static GHComparers.DamageTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Lazily builds the DamageType comparer.
    	/// </summary>
    	public static GHComparers.DamageTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DamageTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(DamageType x, DamageType y) {
            return (x == y);
        }

        /// <summary>
        /// A DamageType casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(DamageType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.TalentIDComparer_Impl TalentIDComparer
    {
        get
        {
            return GHComparers.TalentIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for TalentID values.
    /// </summary>
    public class TalentIDComparer_Impl : IEqualityComparer<TalentID>
    {
    	#region Singleton
    	/// <summary>
    	/// Static singleton storage for the TalentID comparer.
    	/// </summary>
    	private static GHComparers.TalentIDComparer_Impl _instance = null;
    	public static GHComparers.TalentIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.TalentIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(TalentID x, TalentID y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a TalentID of 30 hashes to 30.
        /// </summary>
        public int GetHashCode(TalentID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ArtifactIDComparer_Impl ArtifactIDComparer
    {
        get
        {
            return GHComparers.ArtifactIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for ArtifactID keys.
    /// </summary>
    public class ArtifactIDComparer_Impl : IEqualityComparer<ArtifactID>
    {
    	#region Singleton
    	private static GHComparers.ArtifactIDComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the one ArtifactIDComparer_Impl, building it on the first call.
    	/// </summary>
    	public static GHComparers.ArtifactIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ArtifactIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(ArtifactID x, ArtifactID y) {
            return (x == y);
        }

        /// <summary>
        /// An ArtifactID casting to 17 hashes to 17.
        /// </summary>
        public int GetHashCode(ArtifactID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ClanIconIDComparer_Impl ClanIconIDComparer
    {
        get
        {
            return GHComparers.ClanIconIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for ClanIconID values.
    /// </summary>
    public class ClanIconIDComparer_Impl : IEqualityComparer<ClanIconID>
    {
    	#region Singleton
    	private static GHComparers.ClanIconIDComparer_Impl _instance = null;
    	public static GHComparers.ClanIconIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ClanIconIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Equal only when == holds for the two ClanIconID arguments.
        /// </summary>
        public bool Equals(ClanIconID x, ClanIconID y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a ClanIconID of 4 hashes to 4.
        /// </summary>
        public int GetHashCode(ClanIconID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ClanMessageTypeComparer_Impl ClanMessageTypeComparer
    {
        get
        {
            return GHComparers.ClanMessageTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for ClanMessageType keys.
    /// </summary>
    public class ClanMessageTypeComparer_Impl : IEqualityComparer<ClanMessageType>
    {
    	#region Singleton
    	private static GHComparers.ClanMessageTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Creates the ClanMessageType comparer once, then reuses it.
    	/// </summary>
    	public static GHComparers.ClanMessageTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ClanMessageTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(ClanMessageType x, ClanMessageType y) {
            return (x == y);
        }

        /// <summary>
        /// A ClanMessageType casting to 1 hashes to 1.
        /// </summary>
        public int GetHashCode(ClanMessageType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.AvatarIDComparer_Impl AvatarIDComparer
    {
        get
        {
            return GHComparers.AvatarIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for AvatarID values, separate from the AvatarUnlockType comparer.
    /// </summary>
    public class AvatarIDComparer_Impl : IEqualityComparer<AvatarID>
    {
    	#region Singleton
    	/// <summary>
    	/// Holds the AvatarID comparer after first use.
    	/// </summary>
    	private static GHComparers.AvatarIDComparer_Impl _instance = null;
    	public static GHComparers.AvatarIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.AvatarIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(AvatarID x, AvatarID y) {
            return (x == y);
        }

        /// <summary>
        /// Example: an AvatarID of 9 hashes to 9.
        /// </summary>
        public int GetHashCode(AvatarID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PetStateComparer_Impl PetStateComparer
    {
        get
        {
            return GHComparers.PetStateComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for PetState keys, kept apart from the PetID and PetAnimations comparers by its
    /// generic argument.
    /// </summary>
    public class PetStateComparer_Impl : IEqualityComparer<PetState>
    {
    	#region Singleton
    	private static GHComparers.PetStateComparer_Impl _instance = null;
    	public static GHComparers.PetStateComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PetStateComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Equality is == on PetState.
        /// </summary>
        public bool Equals(PetState x, PetState y) {
            return (x == y);
        }

        /// <summary>
        /// A PetState casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(PetState obj) {
            return (int)obj;
        }
    }

    public static GHComparers.GlobalEventTypeComparer_Impl GlobalEventTypeComparer
    {
        get
        {
            return GHComparers.GlobalEventTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for GlobalEventType values.
    /// </summary>
    public class GlobalEventTypeComparer_Impl : IEqualityComparer<GlobalEventType>
    {
    	#region Singleton
    	private static GHComparers.GlobalEventTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the shared GlobalEventTypeComparer_Impl, creating it when _instance is null.
    	/// </summary>
    	public static GHComparers.GlobalEventTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.GlobalEventTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(GlobalEventType x, GlobalEventType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a GlobalEventType of 3 hashes to 3.
        /// </summary>
        public int GetHashCode(GlobalEventType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.GlobalEventTaskTypeComparer_Impl GlobalEventTaskTypeComparer
    {
        get
        {
            return GHComparers.GlobalEventTaskTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for GlobalEventTaskType keys. It is a different type from GlobalEventType, so it
    /// has its own singleton.
    /// </summary>
    public class GlobalEventTaskTypeComparer_Impl : IEqualityComparer<GlobalEventTaskType>
    {
    	#region Singleton
    	/// <summary>
    	/// Null until GlobalEventTaskTypeComparer_Impl.Instance first runs.
    	/// </summary>
    	private static GHComparers.GlobalEventTaskTypeComparer_Impl _instance = null;
    	public static GHComparers.GlobalEventTaskTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.GlobalEventTaskTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(GlobalEventTaskType x, GlobalEventTaskType y) {
            return (x == y);
        }

        /// <summary>
        /// A GlobalEventTaskType casting to 5 hashes to 5.
        /// </summary>
        public int GetHashCode(GlobalEventTaskType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.UIAnchorComparer_Impl UIAnchorComparer
    {
        get
        {
            return GHComparers.UIAnchorComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for UIAnchor values, using UIAnchor's == and an int cast.
    /// </summary>
    public class UIAnchorComparer_Impl : IEqualityComparer<UIAnchor>
    {
    	#region Singleton
    	private static GHComparers.UIAnchorComparer_Impl _instance = null;
    	/// <summary>
    	/// Lazily builds and then keeps returning the UIAnchor comparer.
    	/// </summary>
    	public static GHComparers.UIAnchorComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.UIAnchorComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(UIAnchor x, UIAnchor y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a UIAnchor casting to 4 hashes to 4.
        /// </summary>
        public int GetHashCode(UIAnchor obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PayerStatusComparer_Impl PayerStatusComparer
    {
        get
        {
            return GHComparers.PayerStatusComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for PayerStatus keys.
    /// </summary>
    public class PayerStatusComparer_Impl : IEqualityComparer<PayerStatus>
    {
    	#region Singleton
    	private static GHComparers.PayerStatusComparer_Impl _instance = null;
    	public static GHComparers.PayerStatusComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PayerStatusComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Two PayerStatus values are equal only when == says so.
        /// </summary>
        public bool Equals(PayerStatus x, PayerStatus y) {
            return (x == y);
        }

        /// <summary>
        /// A PayerStatus of 1 hashes to 1.
        /// </summary>
        public int GetHashCode(PayerStatus obj) {
            return (int)obj;
        }
    }

    public static GHComparers.IAPItemComparer_Impl IAPItemComparer
    {
        get
        {
            return GHComparers.IAPItemComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for IAPItem values.
    /// </summary>
    public class IAPItemComparer_Impl : IEqualityComparer<IAPItem>
    {
    	#region Singleton
    	private static GHComparers.IAPItemComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the cached IAPItemComparer_Impl, creating it on the first call.
    	/// </summary>
    	public static GHComparers.IAPItemComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.IAPItemComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(IAPItem x, IAPItem y) {
            return (x == y);
        }

        /// <summary>
        /// Example: an IAPItem casting to 7 hashes to 7.
        /// </summary>
        public int GetHashCode(IAPItem obj) {
            return (int)obj;
        }
    }

    public static GHComparers.LWFAnimationClipTypeComparer_Impl LWFAnimationClipTypeComparer
    {
        get
        {
            return GHComparers.LWFAnimationClipTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for LWFAnimationClipType keys.
    /// </summary>
    public class LWFAnimationClipTypeComparer_Impl : IEqualityComparer<LWFAnimationClipType>
    {
    	#region Singleton
    	/// <summary>
    	/// Static storage for the one LWFAnimationClipType comparer.
    	/// </summary>
    	private static GHComparers.LWFAnimationClipTypeComparer_Impl _instance = null;
    	public static GHComparers.LWFAnimationClipTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.LWFAnimationClipTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(LWFAnimationClipType x, LWFAnimationClipType y) {
            return (x == y);
        }

        /// <summary>
        /// An LWFAnimationClipType casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(LWFAnimationClipType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.LanguageComparer_Impl LanguageComparer
    {
        get
        {
            return GHComparers.LanguageComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for Language values.
    /// </summary>
    public class LanguageComparer_Impl : IEqualityComparer<Language>
    {
    	#region Singleton
    	private static GHComparers.LanguageComparer_Impl _instance = null;
    	/// <summary>
    	/// Creates the Language comparer on first request and returns that object afterwards.
    	/// </summary>
    	public static GHComparers.LanguageComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.LanguageComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(Language x, Language y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a Language casting to 6 hashes to 6.
        /// </summary>
        public int GetHashCode(Language obj) {
            return (int)obj;
        }
    }

    public static GHComparers.GHFontComparer_Impl GHFontComparer
    {
        get
        {
            return GHComparers.GHFontComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for GHFont keys, separate from the GHtk2dFont comparer.
    /// </summary>
    public class GHFontComparer_Impl : IEqualityComparer<GHFont>
    {
    	#region Singleton
    	private static GHComparers.GHFontComparer_Impl _instance = null;
    	public static GHComparers.GHFontComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.GHFontComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// GHFont equality is == only.
        /// </summary>
        public bool Equals(GHFont x, GHFont y) {
            return (x == y);
        }

        /// <summary>
        /// A GHFont casting to 3 hashes to 3.
        /// </summary>
        public int GetHashCode(GHFont obj) {
            return (int)obj;
        }
    }

    public static GHComparers.GHtk2dFontComparer_Impl GHtk2dFontComparer
    {
        get
        {
            return GHComparers.GHtk2dFontComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for GHtk2dFont values.
    /// </summary>
    public class GHtk2dFontComparer_Impl : IEqualityComparer<GHtk2dFont>
    {
    	#region Singleton
    	/// <summary>
    	/// Holds the GHtk2dFont comparer once Instance has built it.
    	/// </summary>
    	private static GHComparers.GHtk2dFontComparer_Impl _instance = null;
    	public static GHComparers.GHtk2dFontComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.GHtk2dFontComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(GHtk2dFont x, GHtk2dFont y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a GHtk2dFont of 1 hashes to 1.
        /// </summary>
        public int GetHashCode(GHtk2dFont obj) {
            return (int)obj;
        }
    }

    public static GHComparers.TabComparer_Impl TabComparer
    {
        get
        {
            return GHComparers.TabComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for Tab keys.
    /// </summary>
    public class TabComparer_Impl : IEqualityComparer<Tab>
    {
    	#region Singleton
    	private static GHComparers.TabComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the single TabComparer_Impl, making it when none exists.
    	/// </summary>
    	public static GHComparers.TabComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.TabComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(Tab x, Tab y) {
            return (x == y);
        }

        /// <summary>
        /// A Tab casting to 0 hashes to 0.
        /// </summary>
        public int GetHashCode(Tab obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PetAnimationsComparer_Impl PetAnimationsComparer
    {
        get
        {
            return GHComparers.PetAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for PetAnimations values.
    /// </summary>
    public class PetAnimationsComparer_Impl : IEqualityComparer<PetAnimations>
    {
    	#region Singleton
    	private static GHComparers.PetAnimationsComparer_Impl _instance = null;
    	public static GHComparers.PetAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PetAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Equal exactly when == holds for the two PetAnimations arguments.
        /// </summary>
        public bool Equals(PetAnimations x, PetAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a PetAnimations value of 5 hashes to 5.
        /// </summary>
        public int GetHashCode(PetAnimations obj) {
            return (int)obj;
        }
    }

    public static GHComparers.DiamondTransactionTypeComparer_Impl DiamondTransactionTypeComparer
    {
        get
        {
            return GHComparers.DiamondTransactionTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for DiamondTransactionType keys, distinct from the DiamondSourceType comparer.
    /// </summary>
    public class DiamondTransactionTypeComparer_Impl : IEqualityComparer<DiamondTransactionType>
    {
    	#region Singleton
    	private static GHComparers.DiamondTransactionTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Lazily creates the DiamondTransactionType comparer.
    	/// </summary>
    	public static GHComparers.DiamondTransactionTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.DiamondTransactionTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(DiamondTransactionType x, DiamondTransactionType y) {
            return (x == y);
        }

        /// <summary>
        /// A DiamondTransactionType casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(DiamondTransactionType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.RewardAnimationTypeComparer_Impl RewardAnimationTypeComparer
    {
        get
        {
            return GHComparers.RewardAnimationTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for RewardAnimationType values.
    /// </summary>
    public class RewardAnimationTypeComparer_Impl : IEqualityComparer<RewardAnimationType>
    {
    	#region Singleton
    	/// <summary>
    	/// Static singleton field for the RewardAnimationType comparer.
    	/// </summary>
    	private static GHComparers.RewardAnimationTypeComparer_Impl _instance = null;
    	public static GHComparers.RewardAnimationTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.RewardAnimationTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(RewardAnimationType x, RewardAnimationType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a RewardAnimationType of 4 hashes to 4.
        /// </summary>
        public int GetHashCode(RewardAnimationType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ShopChestContentTypeComparer_Impl ShopChestContentTypeComparer
    {
        get
        {
            return GHComparers.ShopChestContentTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for ShopChestContentType keys.
    /// </summary>
    public class ShopChestContentTypeComparer_Impl : IEqualityComparer<ShopChestContentType>
    {
    	#region Singleton
    	private static GHComparers.ShopChestContentTypeComparer_Impl _instance = null;
    	public static GHComparers.ShopChestContentTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ShopChestContentTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// ShopChestContentType equality is the type's == with no extra conditions.
        /// </summary>
        public bool Equals(ShopChestContentType x, ShopChestContentType y) {
            return (x == y);
        }

        /// <summary>
        /// A ShopChestContentType casting to 3 hashes to 3.
        /// </summary>
        public int GetHashCode(ShopChestContentType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.ShopItemIDComparer_Impl ShopItemIDComparer
    {
        get
        {
            return GHComparers.ShopItemIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for ShopItemID values.
    /// </summary>
    public class ShopItemIDComparer_Impl : IEqualityComparer<ShopItemID>
    {
    	#region Singleton
    	private static GHComparers.ShopItemIDComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the stored ShopItemIDComparer_Impl, creating it on first call.
    	/// </summary>
    	public static GHComparers.ShopItemIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.ShopItemIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(ShopItemID x, ShopItemID y) {
            return (x == y);
        }

        /// <summary>
        /// Example: ShopItemID values casting to 40 and 41 hash to 40 and 41.
        /// </summary>
        public int GetHashCode(ShopItemID obj) {
            return (int)obj;
        }
    }

    public static GHComparers.SocialMediaEnumComparer_Impl SocialMediaEnumComparer
    {
        get
        {
            return GHComparers.SocialMediaEnumComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for SocialMediaEnum keys.
    /// </summary>
    public class SocialMediaEnumComparer_Impl : IEqualityComparer<SocialMediaEnum>
    {
    	#region Singleton
    	/// <summary>
    	/// Null until the SocialMediaEnum comparer is first requested.
    	/// </summary>
    	private static GHComparers.SocialMediaEnumComparer_Impl _instance = null;
    	public static GHComparers.SocialMediaEnumComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.SocialMediaEnumComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(SocialMediaEnum x, SocialMediaEnum y) {
            return (x == y);
        }

        /// <summary>
        /// A SocialMediaEnum casting to 1 hashes to 1.
        /// </summary>
        public int GetHashCode(SocialMediaEnum obj) {
            return (int)obj;
        }
    }

    public static GHComparers.PlayerAnimationsComparer_Impl PlayerAnimationsComparer
    {
        get
        {
            return GHComparers.PlayerAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for PlayerAnimations values.
    /// </summary>
    public class PlayerAnimationsComparer_Impl : IEqualityComparer<PlayerAnimations>
    {
    	#region Singleton
    	private static GHComparers.PlayerAnimationsComparer_Impl _instance = null;
    	/// <summary>
    	/// Builds the PlayerAnimations comparer once and reuses it afterwards.
    	/// </summary>
    	public static GHComparers.PlayerAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.PlayerAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(PlayerAnimations x, PlayerAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a PlayerAnimations value of 8 hashes to 8.
        /// </summary>
        public int GetHashCode(PlayerAnimations obj) {
            return (int)obj;
        }
    }

    public static GHComparers.SkillPointAnimationsComparer_Impl SkillPointAnimationsComparer
    {
        get
        {
            return GHComparers.SkillPointAnimationsComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for SkillPointAnimations keys, separate from the SkillStatus comparer.
    /// </summary>
    public class SkillPointAnimationsComparer_Impl : IEqualityComparer<SkillPointAnimations>
    {
    	#region Singleton
    	private static GHComparers.SkillPointAnimationsComparer_Impl _instance = null;
    	public static GHComparers.SkillPointAnimationsComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.SkillPointAnimationsComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Equality is == on SkillPointAnimations.
        /// </summary>
        public bool Equals(SkillPointAnimations x, SkillPointAnimations y) {
            return (x == y);
        }

        /// <summary>
        /// A SkillPointAnimations value casting to 2 hashes to 2.
        /// </summary>
        public int GetHashCode(SkillPointAnimations obj) {
            return (int)obj;
        }
    }

    public static GHComparers.StageTypeComparer_Impl StageTypeComparer
    {
        get
        {
            return GHComparers.StageTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for StageType values.
    /// </summary>
    public class StageTypeComparer_Impl : IEqualityComparer<StageType>
    {
    	#region Singleton
    	private static GHComparers.StageTypeComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the cached StageTypeComparer_Impl, creating it when _instance is null.
    	/// </summary>
    	public static GHComparers.StageTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.StageTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(StageType x, StageType y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a StageType of 3 hashes to 3.
        /// </summary>
        public int GetHashCode(StageType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.TouchTypeComparer_Impl TouchTypeComparer
    {
        get
        {
            return GHComparers.TouchTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for TouchType keys.
    /// </summary>
    public class TouchTypeComparer_Impl : IEqualityComparer<TouchType>
    {
    	#region Singleton
    	/// <summary>
    	/// Static storage for the TouchType comparer, written once by Instance.
    	/// </summary>
    	private static GHComparers.TouchTypeComparer_Impl _instance = null;
    	public static GHComparers.TouchTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.TouchTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(TouchType x, TouchType y) {
            return (x == y);
        }

        /// <summary>
        /// A TouchType casting to 1 hashes to 1.
        /// </summary>
        public int GetHashCode(TouchType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.TournamentStatusComparer_Impl TournamentStatusComparer
    {
        get
        {
            return GHComparers.TournamentStatusComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for TournamentStatus values, separate from the TournamentType comparer.
    /// </summary>
    public class TournamentStatusComparer_Impl : IEqualityComparer<TournamentStatus>
    {
    	#region Singleton
    	private static GHComparers.TournamentStatusComparer_Impl _instance = null;
    	/// <summary>
    	/// Creates the TournamentStatus comparer on first use and returns it on every later call.
    	/// </summary>
    	public static GHComparers.TournamentStatusComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.TournamentStatusComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(TournamentStatus x, TournamentStatus y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a TournamentStatus of 2 hashes to 2.
        /// </summary>
        public int GetHashCode(TournamentStatus obj) {
            return (int)obj;
        }
    }

    public static GHComparers.TournamentTypeComparer_Impl TournamentTypeComparer
    {
        get
        {
            return GHComparers.TournamentTypeComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for TournamentType keys.
    /// </summary>
    public class TournamentTypeComparer_Impl : IEqualityComparer<TournamentType>
    {
    	#region Singleton
    	private static GHComparers.TournamentTypeComparer_Impl _instance = null;
    	public static GHComparers.TournamentTypeComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.TournamentTypeComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        /// <summary>
        /// Two TournamentType values are equal only when == returns true.
        /// </summary>
        public bool Equals(TournamentType x, TournamentType y) {
            return (x == y);
        }

        /// <summary>
        /// A TournamentType casting to 1 hashes to 1.
        /// </summary>
        public int GetHashCode(TournamentType obj) {
            return (int)obj;
        }
    }

    public static GHComparers.TutorialStatusComparer_Impl TutorialStatusComparer
    {
        get
        {
            return GHComparers.TutorialStatusComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for TutorialStatus values.
    /// </summary>
    public class TutorialStatusComparer_Impl : IEqualityComparer<TutorialStatus>
    {
    	#region Singleton
    	/// <summary>
    	/// Holds the TutorialStatus comparer after its first creation.
    	/// </summary>
    	private static GHComparers.TutorialStatusComparer_Impl _instance = null;
    	public static GHComparers.TutorialStatusComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.TutorialStatusComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(TutorialStatus x, TutorialStatus y) {
            return (x == y);
        }

        /// <summary>
        /// Example: a TutorialStatus of 0 hashes to 0.
        /// </summary>
        public int GetHashCode(TutorialStatus obj) {
            return (int)obj;
        }
    }

    public static GHComparers.TutorialIDComparer_Impl TutorialIDComparer
    {
        get
        {
            return GHComparers.TutorialIDComparer_Impl.Instance();
        }
    }

    /// <summary>
    /// Comparer for TutorialID keys, the last in this set. Like the others it relies on == and the
    /// int cast agreeing so that equal IDs share a hash.
    /// </summary>
    public class TutorialIDComparer_Impl : IEqualityComparer<TutorialID>
    {
    	#region Singleton
    	private static GHComparers.TutorialIDComparer_Impl _instance = null;
    	/// <summary>
    	/// Returns the single TutorialIDComparer_Impl, building it only on the first call.
    	/// </summary>
    	public static GHComparers.TutorialIDComparer_Impl Instance ()
    	{		
    		if (_instance == null) {
                _instance = new GHComparers.TutorialIDComparer_Impl ();
    		}
    		return _instance;	
    	}
    	#endregion
    	
        public bool Equals(TutorialID x, TutorialID y) {
            return (x == y);
        }

        /// <summary>
        /// A TutorialID casting to 25 hashes to 25, the same number Equals would compare for an
        /// enum.
        /// </summary>
        public int GetHashCode(TutorialID obj) {
            return (int)obj;
        }
    }
}
