/*
 * Holds a user's ID, name and password hash, and Copy returns a new User with the same three
 * values.
 */
namespace BRATEVEL.BTD200.Common
{
    public class User
    {
        public int ID { get; set; }
        public string UserName { get; set; } = "";
        public string PasswordHash { get; set; } = "";

        public User Copy()
        {

            return new User(){ID=this.ID, UserName=UserName, PasswordHash=PasswordHash};
        }

    }
}
