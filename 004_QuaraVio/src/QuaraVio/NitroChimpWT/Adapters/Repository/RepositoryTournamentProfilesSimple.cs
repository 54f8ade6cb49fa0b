/*
 * Persists a single tournament profile as a JSON string under one fixed PlayerPrefs key, using
 * fastJSON in both directions. GetById and DeleteById ignore the id they are given and always act
 * on that one key, so at most one profile is stored at a time. Reading an empty or absent key
 * creates the default profile, writes it back and returns it. The list and create members throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Repository
{
	/// <summary>
	/// Tournament profiles with a simple implementation 
	/// that uses PlayerPrefs, saving only the selected one.
	/// </summary>
	public class RepositoryTournamentProfilesSimple: IRepositoryTournamentProfiles
	{
		private const string TOURNAMENT_PROFILE_PREFS_ID = "DefaultTournamentRepository";

		public RepositoryTournamentProfilesSimple()
		{
		}

		#region IDisposable implementation
		public bool IsDisposed { get; set; }
		public virtual void Dispose()
		{
			if(!IsDisposed)
			{
				IsDisposed = true;
			}
		}
		#endregion

		public IList<TournamentProfile> Get()
		{
			throw new NotImplementedException("RepostitoryTournamentProfilesSimple does not implement this function");
		}

		public TournamentProfile Create()
		{
			throw new NotImplementedException("RepostitoryTournamentProfilesSimple does not implement this function");
		}

		public bool Save(TournamentProfile element)
		{
			// The cast selects the IRepositoryEntityBase overload; without it this call would
			// resolve to this same method and recurse.
			return Save((Contracts.Repository.IRepositoryEntityBase)element);
		}

		public bool Delete(TournamentProfile element)
		{
			return DeleteById(element.Id);
		}

		public Contracts.Repository.IRepositoryEntityBase GetById(string id)
		{
			TournamentProfile result = null;
			string profileString = PlayerPrefs.GetString(TOURNAMENT_PROFILE_PREFS_ID);

			Quavarel.Log(string.Format("<color=cyan>Retrieved tournament profile: {0}</color>", profileString));

			// PlayerPrefs.GetString returns an empty string for a missing key, so a first run
			// takes this branch.
			if (string.IsNullOrEmpty(profileString))
			{
				result = TournamentProfile.DefaultTournamentProfile();
				Save(result);
				Quavarel.Log("<color=cyan>Tournament profile not found. Created default profile</color>");
			}
			else
			{
				result =  fastJSON.JSON.Instance.ToObject(profileString, typeof(TournamentProfile)) as TournamentProfile;
			}

			return result;
		}

		public IList<Contracts.Repository.IRepositoryEntityBase> GetCollection()
		{
			throw new NotImplementedException("RepostitoryTournamentProfilesSimple does not implement this function");
		}

		public bool DeleteById(string id)
		{
			// Returns false, and changes nothing, when no profile has been stored.
			bool result = PlayerPrefs.HasKey(TOURNAMENT_PROFILE_PREFS_ID);
			if (result)
			{
				PlayerPrefs.DeleteKey(TOURNAMENT_PROFILE_PREFS_ID);
			}
			return result;
		}

		public bool Save(Contracts.Repository.IRepositoryEntityBase element)
		{
			bool isSaved = false;

			if (element != null)
			{
				string profileString = fastJSON.JSON.Instance.ToJSON(element);
				// An empty serialization counts as failure and leaves the stored value untouched;
				// a null element also returns false.
				isSaved = !string.IsNullOrEmpty(profileString);
				if (isSaved)
				{
					PlayerPrefs.SetString(TOURNAMENT_PROFILE_PREFS_ID, profileString);
				}
			}

			return isSaved;
		}
	}
}
