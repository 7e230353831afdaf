using System;
using System.Collections.Generic;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>The owner role of the user operations (AddUserToGroup, AddUserToRole, RemoveUser, UpdateUser, ...) toward their service (no member called).</summary>
	internal interface IUserCallback
	{
	}

	/// <summary>
	/// The client of SharePoint's UserGroup web service (_vti_bin/UserGroup.asmx, the "directory/" namespace, as
	/// PermissionsClient calls its Permissions service), held by no part; its callers are the group, role and user
	/// operations. They build the entries to send by index and read them back by index; the operations that name the
	/// steps in readable words (UpdateSiteGroup, UpdateRoleDefinition, UpdateUser) give the short names of the others:
	/// a group Y()/GetContentType() added, F/SetGroupName, Y/SetGroupDescription, S/SetGroupOwnerLogin,
	/// g/SetGroupDefaultLogin, j/SetGroupOwnerType (0 user, 1 group), read back W, u, j, D, o; a role B()/LoadRoleDefinition()
	/// added, P/SetRoleName, W/SetRoleDescription, q/SetRolePermissions; a user u()/LoadUserInfo() added,
	/// a/SetUserDisplayName, r/SetUserLoginName, V/SetUserEmail, u/SetUserNotes, read back Z, hD, hu, hW.
	/// The calls: E AddGroup, GetResponse UpdateGroupInfo, hN RemoveGroup; F AddRoleDef, CallUpdateRoleDefinition
	/// UpdateRoleDefInfo, hk RemoveRole; hj/k AddUserToGroup, ho/Z AddUserToRole, hr RemoveUserFromSite, CallUpdateUser
	/// UpdateUserInfo; the listings (each element an item for the parent request): hZ/GetResponseText the groups of a user
	/// or of the site, sD/su/GetSecret the roles of a user, of a group or of the site, GetSoapActionText the users of the
	/// group and of the role set as the options UserGroup and UserRole, else of the site.
	/// </summary>
	internal class SharePointService : SharePointOnlineClient
	{
		private sealed class Entry
		{
			public string Name = "", NewName = "", Description = "", Owner = "", Default = "", Login = "", Email = "", Notes = "";
			public int OwnerType;
			public long Permissions;
		}

		private readonly List<Entry> groups = new List<Entry>();
		private readonly List<Entry> roles = new List<Entry>();
		private readonly List<Entry> users = new List<Entry>();
		private string userGroup = "";
		private string userRole = "";

		public SharePointService() : this(null)
		{
		}

		public SharePointService(object owner) : base(owner)
		{
			base.InitializeServices();
		}

		private static Entry At(List<Entry> entries, int index)
		{
			while (entries.Count <= index)
			{
				entries.Add(new Entry());
			}
			return entries[index];
		}

		private static string Read(List<Entry> entries, int index, Func<Entry, string> value) { return index < entries.Count ? value(entries[index]) : ""; }

		/// <summary>Posts a method of the service with its parameters; with a listing path, each element there goes to the parent request.</summary>
		private void Call(string method, string listing, params string[] parameters)
		{
			TextBuilder envelope = new TextBuilder();
			RefreshCredentials();
			this.BuildSoapEnvelope(method, "directory/", envelope);
			for (int i = 0; i < parameters.Length; i += 2)
			{
				this.SetParameterEncoded(parameters[i], parameters[i + 1] ?? "");
			}
			if (listing == null)
			{
				SetCredential(UserGroupService.GetText());
			}
			else
			{
				ExecuteForSites(UserGroupService.GetText(), listing.Length == 0 ? "/soap:Envelope/soap:Body/" + method + "Response/" : envelope.GetText() + listing);
			}
		}

		public void Y() { groups.Add(new Entry()); }
		public new void GetContentType() { Y(); }
		public void F(int index, string value) { At(groups, index).Name = value; }
		public void SetGroupName(int index, string value) { F(index, value); }
		public void SetGroupNewName(int index, string value) { At(groups, index).NewName = value; }
		public void Y(int index, string value) { At(groups, index).Description = value; }
		public void SetGroupDescription(int index, string value) { Y(index, value); }
		public void S(int index, string value) { At(groups, index).Owner = value; }
		public void SetGroupOwnerLogin(int index, string value) { S(index, value); }
		public void g(int index, string value) { At(groups, index).Default = value; }
		public void SetGroupDefaultLogin(int index, string value) { g(index, value); }
		public void j(int index, int type) { At(groups, index).OwnerType = type; }
		public void SetGroupOwnerType(int index, int type) { j(index, type); }
		public string W(int index) { return Read(groups, index, e => e.Name); }
		public string GetGroupName(int index) { return W(index); }
		public string u(int index) { return Read(groups, index, e => e.Description); }
		public string j(int index) { return Read(groups, index, e => e.Owner); }
		public string D(int index) { return Read(groups, index, e => e.Default); }
		public int o(int index) { return index < groups.Count ? groups[index].OwnerType : 0; }

		public void E()
		{
			foreach (Entry group in groups)
			{
				Call("AddGroup", "", "groupName", group.Name, "ownerIdentifier", group.Owner, "ownerType", group.OwnerType == 0 ? "user" : "group", "defaultUserLoginName", group.Default, "description", group.Description);
			}
		}

		public void GetResponse()
		{
			foreach (Entry group in groups)
			{
				Call("UpdateGroupInfo", "", "oldGroupName", group.Name, "groupName", StringUtil2.Tk(group.NewName) ? group.Name : group.NewName, "ownerIdentifier", group.Owner, "ownerType", group.OwnerType == 0 ? "user" : "group", "description", group.Description);
			}
		}

		public void hN(string name) { Call("RemoveGroup", null, "groupName", name); }

		public void B() { roles.Add(new Entry()); }
		public void LoadRoleDefinition() { B(); }
		public void P(int index, string value) { At(roles, index).Name = value; }
		public void SetRoleName(int index, string value) { P(index, value); }
		public void SetRoleNewName(int index, string value) { At(roles, index).NewName = value; }
		public void W(int index, string value) { At(roles, index).Description = value; }
		public void SetRoleDescription(int index, string value) { W(index, value); }
		public void q(int index, long permissions) { At(roles, index).Permissions = permissions; }
		public void SetRolePermissions(int index, long permissions) { q(index, permissions); }
		public string GetRoleName(int index) { return Read(roles, index, e => e.Name); }
		public string GetRoleDescription(int index) { return Read(roles, index, e => e.Description); }
		public long GetRolePermissions(int index) { return index < roles.Count ? roles[index].Permissions : 0L; }

		public void F()
		{
			foreach (Entry role in roles)
			{
				Call("AddRoleDef", null, "roleName", role.Name, "description", role.Description, "permissionMask", role.Permissions.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		public void CallUpdateRoleDefinition()
		{
			foreach (Entry role in roles)
			{
				Call("UpdateRoleDefInfo", null, "oldRoleName", role.Name, "roleName", StringUtil2.Tk(role.NewName) ? role.Name : role.NewName, "description", role.Description, "permissionMask", role.Permissions.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		public void hk(string name) { Call("RemoveRole", null, "roleName", name); }

		public void u() { users.Add(new Entry()); }
		public void LoadUserInfo() { u(); }
		public void a(int index, string value) { At(users, index).Name = value; }
		public void SetUserDisplayName(int index, string value) { a(index, value); }
		public void r(int index, string value) { At(users, index).Login = value; }
		public void SetUserLoginName(int index, string value) { r(index, value); }
		public void V(int index, string value) { At(users, index).Email = value; }
		public void SetUserEmail(int index, string value) { V(index, value); }
		public void u(int index, string value) { At(users, index).Notes = value; }
		public void SetUserNotes(int index, string value) { u(index, value); }
		public string Z(int index) { return Read(users, index, e => e.Name); }
		public string GetUserDisplayName(int index) { return Z(index); }
		public string hD(int index) { return Read(users, index, e => e.Login); }
		public string GetUserLoginName(int index) { return hD(index); }
		public string hu(int index) { return Read(users, index, e => e.Email); }
		public string GetUserEmail(int index) { return hu(index); }
		public string hW(int index) { return Read(users, index, e => e.Notes); }
		public string GetUserNotes(int index) { return hW(index); }

		private void AddUsers(string method, string target, string name)
		{
			foreach (Entry user in users)
			{
				Call(method, null, target, name, "userName", user.Name, "userLoginName", user.Login, "userEmail", user.Email, "userNotes", user.Notes);
			}
		}

		public void hj(string group) { AddUsers("AddUserToGroup", "groupName", group); }
		public void ho(string role) { AddUsers("AddUserToRole", "roleName", role); }
		public void k(string group, string login) { Call("AddUserToGroup", null, "groupName", group, "userName", "", "userLoginName", login, "userEmail", "", "userNotes", ""); }
		public void Z(string role, string login) { Call("AddUserToRole", null, "roleName", role, "userName", "", "userLoginName", login, "userEmail", "", "userNotes", ""); }
		public void hr(string login) { Call("RemoveUserFromSite", null, "userLoginName", login); }

		public void CallUpdateUser()
		{
			foreach (Entry user in users)
			{
				Call("UpdateUserInfo", null, "userLoginName", user.Login, "userName", user.Name, "userEmail", user.Email, "userNotes", user.Notes);
			}
		}

		public void hZ(string login) { Call("GetGroupCollectionFromUser", "/GetGroupCollectionFromUser/Groups/*/", "userLoginName", login); }
		public new void GetResponseText() { Call("GetGroupCollectionFromSite", "/GetGroupCollectionFromSite/Groups/*/"); }
		public void sD(string login) { Call("GetRoleCollectionFromUser", "/GetRoleCollectionFromUser/Roles/*/", "userLoginName", login); }
		public void su(string group) { Call("GetRoleCollectionFromGroup", "/GetRoleCollectionFromGroup/Roles/*/", "groupName", group); }
		public void GetSecret() { Call("GetRoleCollectionFromWeb", "/GetRoleCollectionFromWeb/Roles/*/"); }

		public new void GetSoapActionText()
		{
			if (!StringUtil2.Tk(userGroup))
			{
				Call("GetUserCollectionFromGroup", "/GetUserCollectionFromGroup/Users/*/", "groupName", userGroup);
			}
			if (!StringUtil2.Tk(userRole))
			{
				Call("GetUserCollectionFromRole", "/GetUserCollectionFromRole/Users/*/", "roleName", userRole);
			}
			if (StringUtil2.Tk(userGroup) && StringUtil2.Tk(userRole))
			{
				Call("GetUserCollectionFromSite", "/GetUserCollectionFromSite/Users/*/");
			}
		}

		protected internal override string ProcessOption(HeaderParameter option)
		{
			if (option.NameEquals("UserGroup"))
			{
				if (option.IsNameOnly())
				{
					return userGroup;
				}
				userGroup = option.GetValueString();
			}
			else if (option.NameEquals("UserRole"))
			{
				if (option.IsNameOnly())
				{
					return userRole;
				}
				userRole = option.GetValueString();
			}
			else
			{
				return base.ProcessOption(option);
			}
			return "";
		}
	}

	internal static partial class RequestDispatcher
	{
		/// <summary>Refuses an operation whose input of one or more values is missing (the operations that add several entries), as Y.</summary>
		public static void N(string name, MIRORELContext context) { Y(name, context); }
	}

	public static partial class StringUtil2
	{
		public static int parseNumber(string s) { return nc(s); }
	}
}
