/*
 * Checks login credentials against an LDAP directory in several variants, and FunPubBoolLDAPAuth
 * picks one from app settings. Most variants bind a DirectoryEntry with the caller's name and
 * password and count a non-null FindOne result as success; the bind itself happens at that first
 * search, so any bind or search error ends as false. The search-based variants build a
 * samaccountname filter through EscapeLdapFilterValue. The department variant also compares
 * departmentnumber, and the role variant maps a memberof group name to a local role, inserting a
 * local user record on first login. IsValidUser only checks that an account exists, and IsLocked
 * asks the domain whether it is locked out.
 */
using CommonClass;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Text;

namespace WelmeTro.Models
{
    public class ClsLDAPAuthentication
    {
        private readonly Serilog.ILogger logger = Serilog.Log.ForContext<ClsLDAPAuthentication>();

        #region " User Authentication "

        public bool AuthenticateUser(string userName, string password, string samaccountname, string ldapserver, string ldapbasedn)
        {
            bool boolAuth = false;
            try
            {
                using (DirectoryEntry de = new DirectoryEntry("LDAP://" + ldapserver + @"/" + ldapbasedn, userName, password, AuthenticationTypes.Secure))
                {
                    DirectorySearcher ds = null;
                    try
                    {
                        ds = new DirectorySearcher(de);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP - DirectorySearcher");
                        boolAuth = false;
                    }

                    try
                    {
                        ds.SearchScope = SearchScope.Subtree;
                        ds.PropertiesToLoad.Add("samaccountname");
                        ds.PropertiesToLoad.Add("cn");
                        ds.PropertiesToLoad.Add("userAccountControl");
                        string str = "(&(objectClass=user)(objectCategory=person)(|(samaccountname={0})))";

                        // Escaping makes characters such as * or ( in the account name match
                        // literally instead of widening or breaking the filter; for example, a*b
                        // becomes a\2ab.
                        ds.Filter = string.Format(str, EscapeLdapFilterValue(samaccountname));

                        // Only whether a match exists is used; the loaded properties are not
                        // inspected here.
                        if (ds.FindOne() != null)
                        {
                            boolAuth = true;
                        }
                        else
                        {
                            boolAuth = false;
                        }
                    }
                    catch (Exception e) 
                    {
                        logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP");
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                boolAuth = false;
            }
            return boolAuth;
        }


        /// <summary>
        /// Runs the same bind and search as the five-argument overload, but succeeds only when the
        /// found entry's departmentnumber equals DeptNo as an exact, case-sensitive string.
        /// FunPubBoolLDAPAuth passes the department name from the local department table as DeptNo.
        /// </summary>
        public bool AuthenticateUser(string userName, string password, string samaccountname, string ldapserver, string ldapbasedn,string DeptNo)
        {
            bool boolAuth = false;
            try
            {
                using (DirectoryEntry de = new DirectoryEntry("LDAP://" + ldapserver + @"/" + ldapbasedn, userName, password, AuthenticationTypes.Secure))
                {
                    DirectorySearcher ds = null;
                    try
                    {
                        ds = new DirectorySearcher(de);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP with DeptNo - DirectorySearcher");
                        boolAuth = false;
                    }

                    try
                    {
                        ds.SearchScope = SearchScope.Subtree;
                        ds.PropertiesToLoad.Add("samaccountname");
                        ds.PropertiesToLoad.Add("cn");
                        ds.PropertiesToLoad.Add("userAccountControl");
                        ds.PropertiesToLoad.Add("departmentnumber");
                        string str = "(&(objectClass=user)(objectCategory=person)(|(samaccountname={0})))";

                        ds.Filter = string.Format(str, EscapeLdapFilterValue(samaccountname));

                        SearchResult searchResult = ds.FindOne();

                        if (searchResult != null)
                        {

                            // GetDirectoryEntry reads the object again from the directory. If the
                            // entry has no departmentnumber, Value is null and ToString throws,
                            // and the catch below turns that into false. A mismatch leaves
                            // boolAuth false.
                            if (searchResult.GetDirectoryEntry().Properties["departmentnumber"].Value.ToString() == DeptNo)
                            {
                                boolAuth = true;
                            }
                        }
                        else
                        {
                            boolAuth = false;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP with DeptNo");
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP - Unknown");
                boolAuth = false;
            }
            return boolAuth;
        }


        /// <summary>
        /// Role-based login. After the same bind and search, it derives a role name from the user's
        /// memberof groups and reconciles it with the local ClsUserModel. When clsUserModel has no
        /// LoginId, it treats this as a first login and inserts a local user; otherwise it compares
        /// the stored role with the directory role and switches it when they differ. Returns true
        /// when the role exists, and false on a missing group, category or role, or on any
        /// exception.
        /// </summary>
        public bool AuthenticateUser(string userName, string password, string samaccountname, string ldapserver, string ldapbasedn,ClsUserModel clsUserModel)
        {
            bool boolAuth = false;
            try
            {
                
                using (DirectoryEntry de = new DirectoryEntry("LDAP://" + ldapserver + @"/" + ldapbasedn, userName, password, AuthenticationTypes.Secure))
                {
                    DirectorySearcher ds = null;
                    try
                    {
                        ds = new DirectorySearcher(de);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP DirectorySearcher - ClsUserModel");
                        boolAuth = false;
                    }

                    try
                    {
                        ds.SearchScope = SearchScope.Subtree;
                        ds.PropertiesToLoad.Add("samaccountname");
                        ds.PropertiesToLoad.Add("cn");
                        ds.PropertiesToLoad.Add("userAccountControl");
                        ds.PropertiesToLoad.Add("departmentnumber");
                        string str = "(&(objectClass=user)(objectCategory=person)(|(samaccountname={0})))";

                        ds.Filter = string.Format(str, EscapeLdapFilterValue(samaccountname));

                        SearchResult sr = ds.FindOne();

                        if (sr != null)
                        {
                            var de1 = sr.GetDirectoryEntry();
                            var cn = de1.Properties["cn"].Value;
                            
                            // Every path that reaches the category and role lookups below has
                            // replaced this cn with the group name taken from memberof.
                            string CN = de1.Properties["cn"].Value.ToString();
                            var memberof = (System.Collections.IList)de1.Properties["memberof"];
                            string memberof1 = string.Empty;
                            // Picks the first memberof DN that contains the RoleFilterValue
                            // setting, using a plain, case-sensitive substring match. If none
                            // does, memberof1 stays empty.
                            foreach (string s in memberof)
                            {
                                if (s.Contains(System.Configuration.ConfigurationManager.AppSettings["RoleFilterValue"]))
                                {
                                    memberof1 = s.ToString();
                                    break;
                                }
                            }
                            // Only the first comma-separated part decides: it must look like
                            // CN=value, and its value becomes the role name. For example,
                            // CN=Approvers,OU=Groups,DC=corp gives CN = Approvers. An empty
                            // memberof1 splits to one empty string, which fails the StartsWith
                            // check and returns false.
                            string[] strs = memberof1.Split(',').ToArray();
                            if (strs?.Length > 0)
                            {
                                foreach (string s in strs)
                                {
                                    if (s.StartsWith("CN"))
                                    {
                                        if (s.Contains("="))
                                        {
                                            if (s.Split('=').Length > 1)
                                            {
                                                // Takes the text between the first and second '=',
                                                // so CN=a=b yields a.
                                                CN = s.Split('=')[1];
                                                break;
                                            }
                                            else
                                            {
                                                logger.Warning("AuthenticateUser(): Error in AuthenticateUser LDAP - Value is not present in CN.Invalid Role");
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            logger.Warning("AuthenticateUser(): Error in AuthenticateUser LDAP - CN does not contain.Invalid Role");
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        logger.Warning("AuthenticateUser(): Error in AuthenticateUser LDAP - Member of String does not contain CN. Invalid Role");
                                        return false;
                                    }
                                }
                            }

                            // A null LoginId marks a model not loaded from the local store, which
                            // FunPubBoolLDAPAuth passes for unknown users. The model is filled and
                            // inserted before the role check below.
                            if (clsUserModel.PropPubStrLoginId == null)
                            {
                                clsUserModel.PropPubStrLoginId = userName;
                                clsUserModel.PropPubStrPassword = password;


                                // Name is read from the directory entry. If it is absent, ToString
                                // throws and the outer catch returns false.
                                clsUserModel.PropPubStrName = de1.Properties["Name"].Value.ToString();
                                
                                clsUserModel.PropPubStrEmail = "reporting@company.example";
                                new ClsUserModel().maxId();

                                clsUserModel.PropPubStrLastLoginDateTime = DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss");
                                
                                clsUserModel.PropPubStrLastFailedLoginDateTime = "";
                                clsUserModel.PropPubIntQuestionId = 0;
                                clsUserModel.PropPubStrAnswer = "";
                                clsUserModel.PropPubBoolIsActive = true;
                                clsUserModel.PropPubIntFailedLoginCount = 0;
                                clsUserModel.UserCreatedBy = userName;
                                clsUserModel.UserCreationDate = DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss");
                                clsUserModel.ActionBy = userName;
                                clsUserModel.ActionDate = DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss");
                                try
                                {
                                    clsUserModel.PropPubIntDepartmentId = 1001;
                                }
                                catch (Exception)
                                {
                                }

                                try
                                {
                                    // The local category, and the role below it, are looked up by
                                    // a name equal to CN. First throws when nothing matches, and
                                    // each failure logs and returns false before
                                    // FunPubVoidInsertUser runs, so no half-filled user is
                                    // inserted.
                                    clsUserModel.PropPubIntCategoryId = new ClsCategoryModel().GetActiveIECategoryModel().Where(x => x.PropPubStrName == CN).First().PropPubIntId;
                                }
                                catch (Exception e)
                                {
                                    logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP - Error in creating new user entry. Category for {@CN} is not present", CN);
                                    return false;
                                }

                                try
                                {
                                    clsUserModel.PropPubIntRoleId = new ClsRoleAccess().FunPubSelectAllActiveRoles().Where(x => x.PropPubIntRoleName == CN).First().PropPubIntRoleId;
                                }
                                catch (Exception e) 
                                {
                                    logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP - Error in creating new user entry. Role for {@CN} is not present", CN);
                                    return false;
                                }

                                clsUserModel.FunPubVoidInsertUser();

                            }
                            // First throws when no active role has the model's role id, for
                            // example a stored role that is no longer active. The catch then
                            // returns false.
                            var getRoleData = new ClsRoleAccess().FunPubSelectAllActiveRoles().Where(x => x.PropPubIntRoleId == clsUserModel.PropPubIntRoleId).First();
                            // Success requires CN to exist as a role. When the stored role id does
                            // not match CN, the user's role is switched to CN through
                            // FunPubChangeRoleForUser, keyed by PropPubStrUserId, and true is
                            // returned at once.
                            if (new ClsRoleAccess().FunPubIsRolePresent(CN))
                            {
                                if (!new ClsRoleAccess().FunPubRoleIdMatches(clsUserModel.PropPubIntRoleId, CN))
                                {
                                    new ClsUserModel().FunPubChangeRoleForUser(clsUserModel.PropPubStrUserId, CN);
                                    return true;
                                }
                                boolAuth = true;
                            }
                            else
                            {
                                logger.Error("AuthenticateUser(): Error in AuthenticateUser LDAP - The ROLE {@CN} is not present. Invalid Role",CN);
                                return false;
                            }                  
                        }
                        else
                        {
                            boolAuth = false;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP");
                        return false;
                    }
                }
            }
            catch (Exception e) 
            {
                logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP - Unknown");
                boolAuth = false;
            }
            return boolAuth;
        }

        /// <summary>
        /// Binds with the given credentials to a path fixed in code, using default authentication,
        /// and runs an unfiltered FindOne. Any returned object counts as success, and a failed bind
        /// ends in the catch as false.
        /// </summary>
        public bool AuthenticateUser(string userName, string password, string samaccountname, string ldapser)
        {
            bool boolAuth = false;
            try
            {
                using (DirectoryEntry de = new DirectoryEntry("LDAP://directory.example", userName, password))
                {
                    DirectorySearcher ds = null;
                    try
                    {
                        ds = new DirectorySearcher(de);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    try
                    {
                        if (ds.FindOne() != null)
                        {
                            boolAuth = true;
                        }
                        else
                        {
                            boolAuth = false;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP failed for any specific LDAP");
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "AuthenticateUser(): Error in AuthenticateUser LDAP failed for any specific LDAP - Unknown");
                boolAuth = false;
            }
            return boolAuth;
        }

        public bool IsValidUser(string userName, string samaccountname, string ldapserver, string ldapbasedn)
        {
            bool boolAuth = false;

            try
            {
                using (DirectoryEntry de = new DirectoryEntry("LDAP://" + ldapserver))
                {
                    DirectorySearcher ds = null;
                    try
                    {
                        ds = new DirectorySearcher(de);

                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "IsValidUser()");
                        boolAuth = false;
                    }
                    try
                    {
                        ds.SearchScope = SearchScope.Subtree;
                        ds.PropertiesToLoad.Add("samaccountname");
                        ds.PropertiesToLoad.Add("cn");
                        ds.PropertiesToLoad.Add("userAccountControl");
                        string str = "(&(objectClass=user)(objectCategory=person)(|(samaccountname={0})))";

                        ds.Filter = string.Format(str, EscapeLdapFilterValue(samaccountname));
                        if (ds.FindOne() != null)
                        {
                            boolAuth = true;
                        }
                        else
                        {
                            boolAuth = false;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "IsValidUser(): Invalid Credentials.");
                        return false;
                    }
                }
            }
            catch (Exception e) 
            {
                logger.Error(e, "IsValidUser(): Invalid Credentials. - Unknown");
                boolAuth = false;
            }
            return boolAuth;
        }

        /// <summary>
        /// Chooses the authentication path from app settings, depending on whether a local user
        /// with Col.LoginId exists. For a known user, IsDeptAuthentication selects the department
        /// overload and IsRoleAuthentication the role overload with the stored model; otherwise the
        /// LDAPServer setting chooses between the search overload and the bind-only overload. For
        /// an unknown user there is no department path, and the role path gets a fresh model so the
        /// user is created on success. The login id serves as both bind name and samaccountname.
        /// </summary>
        public bool FunPubBoolLDAPAuth(ClsLoginModel Col)
        {
            var auth = new ClsLDAPAuthentication();
            var LstUserModel = new ClsUserModel().FunPubEnLiSelectUser().Where(x => x.PropPubStrLoginId == Col.LoginId);

            if (LstUserModel.Count() > 0)
            {
                // Convert.ToBoolean on a missing setting (null) yields false, so an absent flag
                // falls through to the next branch. Text that is not a boolean throws out of this
                // method.
                if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsDeptAuthentication"]))
                {
                    var deptModel = new ClsDepartmentModel().FunPubSelectAllActiveDepartments().Where(x => x.PropPubIntDeptId == LstUserModel.First().PropPubIntDepartmentId);


                    var lstDepartment = new ClsDepartmentModel().FunPubSelectAllActiveDepartments().Where(x => x.PropPubIntDeptId == LstUserModel.First().PropPubIntDepartmentId);

                    // When the user's department id has no active department, login fails without
                    // contacting the directory.
                    if (lstDepartment.Count() > 0)
                    {
                        return auth.AuthenticateUser(Col.LoginId, Col.Password, Col.LoginId, System.Configuration.ConfigurationManager.AppSettings["DirectoryDomain"], System.Configuration.ConfigurationManager.AppSettings["DirectoryPath"], lstDepartment.First().PropPubStrName);
                    }

                    return false; ;
                }
                else if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsRoleAuthentication"]))
                {
                    // The stored model already has a LoginId, so the role overload skips user
                    // creation and only reconciles the role.
                    return auth.AuthenticateUser(Col.LoginId, Col.Password, Col.LoginId, System.Configuration.ConfigurationManager.AppSettings["DirectoryDomain"], System.Configuration.ConfigurationManager.AppSettings["DirectoryPath"], LstUserModel.First());
                }
                else
                {

                    var ldapServer = System.Configuration.ConfigurationManager.AppSettings["LDAPServer"];
                    if (string.IsNullOrEmpty(ldapServer))
                    {
                        return auth.AuthenticateUser(Col.LoginId, Col.Password, Col.LoginId, System.Configuration.ConfigurationManager.AppSettings["DirectoryDomain"], System.Configuration.ConfigurationManager.AppSettings["DirectoryPath"]);
                    }
                    else
                    {
                        return auth.AuthenticateUser(Col.LoginId, Col.Password, ldapServer);
                    }
                }
            }
            else
            {

                if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsRoleAuthentication"]))
                {
                    var clsUserModel = new ClsUserModel();
                    return auth.AuthenticateUser(Col.LoginId, Col.Password, Col.LoginId, System.Configuration.ConfigurationManager.AppSettings["DirectoryDomain"], System.Configuration.ConfigurationManager.AppSettings["DirectoryPath"], clsUserModel);
                }
                else
                {

                    var ldapServer = System.Configuration.ConfigurationManager.AppSettings["LDAPServer"];
                    if (string.IsNullOrEmpty(ldapServer))
                    {
                        return auth.AuthenticateUser(Col.LoginId, Col.Password, Col.LoginId, System.Configuration.ConfigurationManager.AppSettings["DirectoryDomain"], System.Configuration.ConfigurationManager.AppSettings["DirectoryPath"]);
                    }
                    else
                    {
                        return auth.AuthenticateUser(Col.LoginId, Col.Password, ldapServer);
                    }
                }

            }
        }

        /// <summary>
        /// Validates credentials by binding to ldapServer as usr and running FindOne. Which object
        /// comes back does not matter, only that the authenticated search succeeds. The entry is
        /// closed in finally on every path.
        /// </summary>
        public bool AuthenticateUser(string usr, string pwd, string ldapServer)
        {

            bool bRet = false;
            DirectoryEntry entry = null;

            try
            {
                // Null or empty passwords are rejected before any bind, because a directory may
                // treat an empty-password bind as unauthenticated and let the search succeed.
                if (string.IsNullOrEmpty(pwd))
                    return false;
                entry = new DirectoryEntry(ldapServer, usr, pwd);
                DirectorySearcher ds = new DirectorySearcher(entry);
                SearchResult result = null;
                result = ds.FindOne(); // Searching for first user. Please ignore this result
                if (result != null)
                {
                    logger.Information("Credentials validated!!");
                    bRet = true;
                }
                else
                {
                    logger.Error("Invalid Credentials!!");
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while authenticating user. ");
                bRet = false;
            }
            finally
            {
                //Close the connection with the Domain
                if (entry != null)
                    entry.Close();
            }

            return bRet;
        }

        #endregion

        /// <summary>
        /// Returns true if user found
        /// </summary>
        public bool IsValidUser(string userName, string ldapServer)
        {

            // Runs the same existence check as the four-argument IsValidUser, without credentials,
            // but ldapServer is the complete path. The entry is closed in finally rather than
            // disposed by a using block.
            bool isValid = false;
            DirectoryEntry entry = null;
            try
            {

                entry = new DirectoryEntry(ldapServer);
                DirectorySearcher ds = new DirectorySearcher(entry)
                {
                    SearchScope = SearchScope.Subtree,
                    PropertiesToLoad = { "samaccountname", "cn", "userAccountControl" }
                };
                string adPath = @"(&(objectClass=user)(objectCategory=person)(|(samaccountname={0})))";

                ds.Filter = string.Format(adPath, EscapeLdapFilterValue(userName));
                if (ds.FindOne() != null)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while checking for valid user/loginId");
                isValid = false;
            }
            finally
            {
                //Close the connection with the Domain
                if (entry != null)
                    entry.Close();
            }

            return isValid;
        }

        /// <summary>
        /// Replaces backslash, *, (, ) and NUL with a backslash plus two hex digits and copies
        /// every other character; null or empty input is returned unchanged. For example, (admin)
        /// becomes \28admin\29. Backslashes are escaped one by one, so escape sequences already in
        /// the input are not honoured.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        #region " Password Expiry " only advise

        /// <summary>
        /// Returns true if the account is locked out
        /// </summary>
        public static bool IsLocked(string userName)
        {
            // Looks the name up in the current domain under the process identity. Returns true
            // only if the account is found and locked out, and false for unknown names and on any
            // exception.
            try
            {
                List<UserPrincipal> lockedAccounts = new List<UserPrincipal>();

                using (PrincipalContext context = new PrincipalContext(ContextType.Domain))
                {
                    var principleUser = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, userName);
                    if (principleUser != null && principleUser.IsAccountLockedOut())
                        lockedAccounts.Add(principleUser);
                }
                foreach (var account in lockedAccounts)
                {
                    // The list holds at most one principal, and the trimmed comparison checks
                    // again that its SamAccountName matches the requested name.
                    if (account.SamAccountName.Trim() == userName.Trim())
                        return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
        #endregion

    }
}
