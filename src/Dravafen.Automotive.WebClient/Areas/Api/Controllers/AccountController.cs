/*
 * Exposes the application's users and roles over Web API, working through ApplicationUserManager
 * to list, read, create, update and delete them and to change the signed-in user's password. The
 * paged user list and every action that writes a user or a role carry
 * CustomHttpAuthorize("Administrators"); the other reads and the password change carry no such
 * attribute. A failed manager operation becomes a 400 response with its errors, a success is
 * wrapped in a result object and written with Content, and eight of the thirteen actions turn any
 * exception into a 500 response that carries it.
 */
namespace Dravafen.Automotive.WebClient.Areas.Api.Controllers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Microsoft.AspNet.Identity;
    using Dravafen.Common.Collections;
    using Dravafen.Common.Domain;
    using Dravafen.Common.Notification;
    using Dravafen.Automotive.Common.Domain.Security;
    using Dravafen.Automotive.Common.ViewModels;
    using Dravafen.Automotive.Common.ViewModels.Account;
    using Dravafen.Automotive.Common.ViewModels.Common;
    using Dravafen.Automotive.Frame.Security;
    using Dravafen.Automotive.Frame.Web.Http;
    using Dravafen.Web.Frame.Http;
    using Dravafen.Web.Http;

    public class AccountController : AdvancedApiController
    {
        /// <summary>
        /// The base UserManager cast with as, so it is null when the base holds a manager of
        /// another type; Create, GetUsers and GetCurrentUser call the base UserManager instead.
        /// </summary>
        private readonly ApplicationUserManager _userManager;
        /// <summary>
        /// Used only by Delete, to announce the removed user.
        /// </summary>
        private readonly IEventPublisher _eventPublisher;

        public AccountController( IEventPublisher eventPublisher )
        {
            this._eventPublisher = eventPublisher;
            this._userManager = base.UserManager as ApplicationUserManager;
            this._userManager.PasswordHasher.HashPassword( "Placeholder" );
        }

        [ HttpGet, CustomHttpAuthorize( "Administrators" ) ]
        public IHttpActionResult GetUsersPaged( [ FromUri ] HttpRequestModel requestModel )
        {
            try
            {
                if ( !ModelState.IsValid )
                {
                    return BadRequest( ModelState );
                }

                // The orderer is built from the request model for ApplicationUser; the page is
                // fetched before anything is converted.
                var operation = this._userManager.GetUsersPaged( requestModel.Search,
                                                                 requestModel.Skip,
                                                                 requestModel.Take,
                                                                 null,
                                                                 requestModel.CreateOrderer<ApplicationUser>() );

                if ( !operation.Success )
                {
                    return this.BadRequest( operation.Errors );
                }

                // Each user of the page becomes a model through ToModel(false), and Succeeded
                // wraps the converted page.
                var result =
                    EnumerableExtensions.Succeeded(
                    operation.Paged.Convert(
                        x => x.ToModel( false ) ) );

                return Content(result);                
            }
            catch ( Exception exc )
            {
                return InternalServerError( exc );
            }
        }

        /// <summary>
        /// No try block here, so an exception from the manager is not turned into a 500 by this
        /// action.
        /// </summary>
        [ HttpGet ]
        public IHttpActionResult Get( [ FromUri ] Int64 userId )
        {
            var operation = this._userManager.FindById( userId, true );
            if ( !operation.Success )
            {
                return this.BadRequest( operation.Errors );
            }

            // A missing user is not answered with an error status: the body is this plain text
            // instead of a result object.
            if ( operation.Entity == null )
            {
                return Content( "There is no user with such ID" );
            }

            var result = operation.ToModelResult( x => x.ToModel( true ) );
            return Content(result);
        }

        [ HttpPost, CustomHttpAuthorize("Administrators") ]
        public IHttpActionResult Delete( [ FromBody ] ApplicationUserModel model )
        {
            try
            {
                // The user is looked up by the posted Id alone; the other posted fields play no
                // part in finding it.
                var findUserResult = this._userManager.FindById( model.Id, false );
                var operation = this._userManager.Delete( findUserResult.Entity );

                if ( !operation.Succeeded )
                {
                    return BadRequest( operation.Errors );
                }

                // Published only after Delete has succeeded, with the entity that was found before
                // deleting.
                this._eventPublisher.EntityDeleted( findUserResult.Entity );
                // The response echoes the posted model, not a reloaded user.
                var result = EntityResult<ApplicationUserModel>.Succeeded( model );

                return Content( result );
            }
            catch ( Exception exc )
            {
                return InternalServerError( exc );
            }
        }

        [ HttpPost, CustomHttpAuthorize("Administrators") ]
        public IHttpActionResult Update( [ FromBody ] ApplicationUserModel model )
        {
            try
            {
                var id = model.Id;
                var entity = this._userManager.FindById( id, false ).Entity;
                entity.UserName = model.UserName;
                entity.Email = model.Email;
                // Set to true whatever the posted model says.
                entity.EmailConfirmed = true;

                // IsActive and Roles are taken from the posted model only when the current work
                // context is an admin; otherwise those posted values are dropped.
                if ( base.WorkContext.IsAdmin )
                {
                    entity.IsActive = model.IsActive;

                    // A null Roles list leaves the user's roles as they are; the roles are changed
                    // on the entity before Update runs.
                    if ( model.Roles != null )
                    {
                        _userManager.ChangeUserRoles( entity, model.Roles.Select( x => x.ToEntity() ) );
                    }
                }               

                // Name and e-mail changes are checked by the manager here; its errors go back with
                // a 400 response.
                var operation = this._userManager.Update( entity );
                if ( !operation.Succeeded )
                {
                    return BadRequest( operation.Errors );
                }

                var result = EntityResult<ApplicationUserModel>.Succeeded( model );
                return Content( result );
            }
            catch ( Exception exc )
            {
                return InternalServerError( exc );
            }
        }

        [ CustomHttpAuthorize("Administrators") ]
        public IHttpActionResult Create( ApplicationUserModel model )
        {
            try
            {
                // With no verb attribute and a name that starts with no HTTP verb, Web API takes
                // this action as POST and reads the complex model from the body.
                if ( !this.ModelState.IsValid )
                {
                    return this.BadRequest( this.ModelState );
                }

                // A user name that already exists is refused with a 400 before any user is built.
                if (UserManager.FindByName(model.UserName, false) != null)
                {
                    return BadRequest("User Already Exists");
                }

                var manager = this.UserManager as ApplicationUserManager;
                // The password is hashed here and stored in PasswordHash, so Create below is
                // called without a password; the user starts active, not deleted, not a system
                // account, with a confirmed e-mail, a new security stamp and local-time
                // timestamps.
                var user = new ApplicationUser
                {
                    UserName = model.UserName,
                    IsActive = true,
                    LastActivityDate = DateTime.Now,
                    CreatedOn = DateTime.Now,
                    IsDeleted = false,
                    Email = model.Email,
                    IsSystemAccount = false,
                    EmailConfirmed = true,
                    LastIpAddress = "",
                    SecurityStamp = Guid.NewGuid().ToString(),
                    PasswordHash = manager?.PasswordHasher.HashPassword(model.Password),
                    SystemName = ""
                };

                var createResult = manager?.Create( user );
                if ( createResult.Succeeded )
                {
                    // Every user made here is put in the role of system name Administrators when
                    // that role is found; when it is not, the user keeps no role and the response
                    // still reports success.
                    var adminsGroup = manager.FindRoleBySysName( "Administrators", false );

                    if ( adminsGroup.Success )
                    {
						// user.Id is read after Create has saved the user and so given it its key.
						user.Roles.Add(new ApplicationUserRole( )
						{
							UserId = user.Id,
							RoleId = adminsGroup.Entity.Id
						});
						// This Update saves the role link; the response that follows is built from
						// the posted model either way.
						UserManager.Update( user );
                    }

                    var registerResult = EntityResult<ApplicationUserModel>.Succeeded( model );
                    return Content( registerResult );
                }

                // Create's errors are moved into the model state so the 400 response carries them
                // with any validation errors.
                this.ModelState.AddModelErrors( createResult.Errors );
                return BadRequest( this.ModelState );
            }
            catch ( Exception exc )
            {
                return InternalServerError( exc );
            }
        }

        [ HttpGet ]
        public IHttpActionResult GetUsers()
        {
            // Each user becomes a model through ToModel(), and Succeeded wraps the whole list
            // before Success is checked.
            var operation = EnumerableExtensions.Succeeded(
                this.UserManager.GetAllUsers( true ).Convert( x => x.ToModel() ) );

            if ( !operation.Success )
            {
                return this.BadRequest( operation.Errors );
            }
            return Content( operation );
        }

        [ HttpGet ]
        public IHttpActionResult GetCurrentUser([ FromUri ] HttpRequestModel request
			)
        {
			try
			{
				// The user is found by the signed-in identity's name; the request parameter is not
				// used.
				var user = base.UserManager.FindByName( User.Identity.Name, true ).AsApplicationUser();
				var operation = EntityResult<ApplicationUserModel>.Succeeded( user.ToModel( true ) );
				return Content(operation);
			}
			catch (Exception exc)
			{
				return InternalServerError(exc);
			}
        }

        [ HttpGet ]
        public IHttpActionResult GetUserRoles( [ FromUri ] HttpRequestModel requestModel )
        {
            // Search, skip, take and an orderer for ApplicationRole come from the query string.
            var operation = this._userManager.GetUserRoles(
                requestModel.Search,
                requestModel.Skip,
                requestModel.Take,
                requestModel.CreateOrderer<ApplicationRole>() );

            if ( !operation.Success )
            {
                return BadRequest( operation.Errors );
            }

            // Unlike the paged user list, the converted page of roles is written without a
            // Succeeded wrapper.
            var pagedRoles = operation.Paged.Convert( x => x.ToModel() );
            return Content( pagedRoles );
        }

        [ HttpGet ]
        public IHttpActionResult GetUserRole( [ FromUri ] Int64 roleId )
        {
            var operation = this._userManager.FindRoleById( roleId, true );
            if ( !operation.Success )
            {
                return BadRequest( operation.Errors );
            }

            // The role entity itself is returned, not a model.
            var result = EntityResult<ApplicationRole>.Succeeded( operation.Entity );
            return Content( result );
        }

        [ HttpPost, CustomHttpAuthorize("Administrators") ]
        public IHttpActionResult AddUserRole( [ FromBody ] ApplicationRole model )
        {
            try
            {
                // The posted role is handed to AddRole as it is; the success result carries no
                // entity.
                var operation = this._userManager.AddRole( model );
                if ( !operation.Success )
                {
                    return BadRequest( operation.Errors );
                }

                var result = EntityResult<ApplicationRole>.Succeeded();
                return Content( result );
            }
            catch ( Exception exc )
            {
                return InternalServerError( exc );
            }
        }

        [ HttpPost, CustomHttpAuthorize("Administrators") ]
        public IHttpActionResult DeleteUserRole( [ FromBody ] ApplicationRole model )
        {
            try
            {
                // The role is looked up by the posted Id alone.
                var findRoleResult = this._userManager.FindRoleById( model.Id, false );
                var operation = this._userManager.DeleteRole( findRoleResult.Entity );
                if ( !operation.Success )
                {
                    return BadRequest( operation.Errors );
                }

                var result = EntityResult<ApplicationRole>.Succeeded();
                return Content( result );
            }
            catch ( Exception exc )
            {
                return InternalServerError( exc );
            }
        }

        [ HttpPost, CustomHttpAuthorize("Administrators") ]
        public IHttpActionResult UpdateUserRole( [ FromBody ] ApplicationRole model )
        {
            try
            {
                // Four fields are copied from the posted role. PermissionService counts only
                // active roles, so clearing Active withdraws every permission given through this
                // role, and PermissionService.InstallPermissions finds roles by SystemName, so
                // renaming it makes a later install add a new role under the old name.
                var role = this._userManager.FindRoleById( model.Id, false ).Entity;
                role.Active = model.Active;
                role.IsSystemRole = model.IsSystemRole;
                role.Name = model.Name;
                role.SystemName = model.SystemName;

                var operation = this._userManager.UpdateRole( role );
                if ( !operation.Success )
                {
                    return BadRequest( operation.Errors );
                }

                var result = EntityResult<ApplicationRole>.Succeeded();
                return Content( result );
            }
            catch ( Exception exc )
            {
                return InternalServerError( exc );
            }
        }

        [ HttpPost ]
        public async Task<IHttpActionResult> ChangePassword( [ FromBody ] ChangePasswordViewModel model )
        {
            if ( !ModelState.IsValid )
            {
                return BadRequest( ModelState );
            }

            // The user id is read from the signed-in identity as Int64, and the old password must
            // match for the change to succeed.
            var changePasswordResult = await this._userManager.ChangePasswordAsync( User.Identity.GetUserId<
                Int64 >(), model.OldPassword, model.NewPassword );

            if ( changePasswordResult.Succeeded )
            {
                return Content( changePasswordResult );
            }

            // The failed result's errors go into the model state and back with a 400 response.
            this.ModelState.AddModelErrors( changePasswordResult.Errors );
            return BadRequest( this.ModelState );
        }
    }
}
