namespace Trace.Integration.Lib.Api.Users {
    using System.Threading.Tasks;

    using Trace.Integration.Lib.Api.Users.Data;

    /// <summary>
    /// Provides the functionality to perform operations on Trace users.
    /// </summary>
    public class UserService : IUserService {
        /// <summary>
        /// Instance of <see cref="IUserRepository"/> for performing operations.
        /// </summary>
        private IUserRepository Repository { get; set; }

        /// <summary>
        /// Constructor for setting dependencies.
        /// </summary>
        /// <param name="userRepository"></param>
        public UserService(IUserRepository userRepository) {
            this.Repository = userRepository;
        }

        /// <summary>
        /// Wrapper for <see cref="IUserRepository.LookupUserIdFromIdentifier(string)"/>.
        /// </summary>
        /// <param name="userIdentifier"></param>
        /// <returns></returns>
        public async Task<string> LookupUserIdFromIdentifier(string userIdentifier) => await this.Repository.LookupUserIdFromIdentifier(userIdentifier);
    }
}
