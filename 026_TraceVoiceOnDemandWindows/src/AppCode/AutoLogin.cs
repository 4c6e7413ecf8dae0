/*
 * Keeps a per-user login cache file holding encrypted credentials as JSON, and uses it to log the
 * user back in automatically. SetCachedLoginInfo always removes the old file and writes a new one
 * only when automatic login is requested. IsAutoLoginEnabled reports the stored flag.
 * CheckUserStatus and SetAutoLoginUser read the cache and delete it when the server turns the user
 * down. Those two dereference the cached item directly, so they need the file to exist;
 * IsAutoLoginEnabled returning true guarantees that.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Trace.VoiceOnDemand.Windows.Models;
using LandaRen.TraceVoice.Lib;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;

namespace Trace.VoiceOnDemand.Windows.AppCode
{
    public static class AutoLogin
    {
        internal static void SetCachedLoginInfo(
            string traceUserId,
            string userId,
            string password,
            bool isAutomaticLogin )
        {
            var loginCacheFile = UserManager5.GetUserLoginCacheFileName();
            // Deleting first means a call with isAutomaticLogin false leaves no cache file behind.
            if ( loginCacheFile.Exists ) {
                loginCacheFile.Delete();
            }

            if ( isAutomaticLogin ) {
                var encTraceUserId = Encryption.EncryptString( traceUserId );
                var encUserId = Encryption.EncryptString( userId );
                var encPassword = Encryption.EncryptString( password );
                // parm1 to parm3 hold the encrypted trace user id, user id and password. parm4
                // holds the plain text "true" that IsAutoLoginEnabled reads.
                var item = new AutoLoginItem
                {
                    parm1 = encTraceUserId,
                    parm2 = encUserId,
                    parm3 = encPassword,
                    parm4 = "true"
                };

                SaveLoginInfoToFile( loginCacheFile, item );
            }
        }

        private static void SaveLoginInfoToFile( FileInfo loginCacheFile, AutoLoginItem item )
        {
            if ( loginCacheFile.Exists ) {
                loginCacheFile.Delete();
            }

            var cacheInfo = JsonConvert.SerializeObject( item );

            // AppendAllText creates the file. Because of the delete above, the file ends up
            // holding only this one JSON object.
            File.AppendAllText( loginCacheFile.FullName, cacheInfo );
        }

        internal static bool IsAutoLoginEnabled()
        {
            var result = false;
            var loginCacheFile = UserManager5.GetUserLoginCacheFileName();
            if ( loginCacheFile.Exists ) {
                var loginInfo = GetLoginInfo();
                // Convert.ToBoolean accepts only "true" or "false" text, ignoring case. Any other
                // text throws a FormatException.
                result = Convert.ToBoolean( loginInfo.parm4 );
            }

            return result;
        }

        private static AutoLoginItem GetLoginInfo()
        {
            var loginCacheFile = UserManager5.GetUserLoginCacheFileName();
            if ( loginCacheFile.Exists ) {
                var loginInfoText = File.ReadAllText( loginCacheFile.FullName );
                return JsonConvert.DeserializeObject<AutoLoginItem>( loginInfoText );
            }

            // Callers that skip the existence check get null here.
            return null;
        }

        internal static async Task<bool> CheckUserStatus()
        {
            var autoLoginInfo = GetLoginInfo();
            // parm1 is sent still encrypted, exactly as it was cached.
            var result = await VoiceApi.Instance.CheckUserStatus( autoLoginInfo.parm1 );
            // Deleting the cache on a false result makes the next IsAutoLoginEnabled call return
            // false.
            if ( !result ) {
                var loginCacheFile = UserManager5.GetUserLoginCacheFileName();
                if ( loginCacheFile.Exists ) {
                    loginCacheFile.Delete();
                }
            }

            return result;
        }

        internal static async Task SetAutoLoginUser()
        {
            var autoLoginInfo = GetLoginInfo();
            var loginResult = await VoiceApi.Instance.LoginAsync(
                Encryption.DecryptString( autoLoginInfo.parm2 ),
                Encryption.DecryptString( autoLoginInfo.parm3 ) );
            // A null or empty response does nothing: no user is set, no exception is thrown, and
            // the cache file is kept.
            if ( loginResult != null && loginResult.Length > 0 ) {
                var loginInfo = Encryption.Decrypt( loginResult );
                var data = (LoginResponse)Encryption.DeserializeObject( loginInfo );
                // The user is set only when the response is authenticated and valid. The server
                // details are fetched by the returned UserID before the user is set.
                if ( data != null && data.IsAuthenticated && data.IsValidUser ) {
                    GlobalVar.Instance.SetTraceUser(
                        data,
                        await VoiceApi.Instance.GetServerAsync( data.UserID ) );
                }
                else {
                    // A rejected login removes the cache before throwing, so automatic login is
                    // not tried again with the same credentials.
                    var loginCacheFile = UserManager5.GetUserLoginCacheFileName();
                    if ( loginCacheFile.Exists ) {
                        loginCacheFile.Delete();
                    }

                    throw new InvalidOperationException( "Cannot log in as user. The cached credentials in the parameters.json file are likely out of date." );
                }
            }
        }
    }
}
