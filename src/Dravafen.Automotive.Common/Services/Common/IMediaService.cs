using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Common.Domain;
using System;
using System.Collections.Generic;

namespace Dravafen.Automotive.Common.Services.Common
{
    public interface IMediaService
    {
        /// <summary>
        /// Inserts the media into the store. This will update the media with a generated media id.
        /// </summary>
        /// <param name="media">The media to add.</param>
        EntityResult<Media> InsertMedia(Media media);

        /// <summary>
        /// Updates the media into the store.
        /// </summary>
        /// <param name="media">The media to update.</param>
        EntityResult<Media> UpdateMedia(Media media);

        /// <summary>
        /// Finds the media by its id. If no media is found, null is returned.
        /// </summary>
        /// <param name="mediaId">The media id to find.</param>
        /// <param name="cached">True to bypass cache.</param>
        Media FindMedia(Guid mediaId, bool cached = false);

        /// <summary>
        /// Finds the media by its name. If no media is found, null is returned.
        /// </summary>
        /// <param name="mediaName">The media name to find.</param>
        /// <param name="cached">True to bypass cache.</param>
        Media FindMedia(string mediaName, bool cached = false);

        /// <summary>
        /// Finds all media with names that begin with the given initial name.
        /// </summary>
        /// <param name="initialName">The initial name to find.</param>
        /// <param name="cached">True to bypass cache.</param>
        IEnumerable<Media> FindByInitial(string initialName, bool cached = false);

        /// <summary>
        /// Gets all media, in no particular order.
        /// </summary>
        IEnumerable<Media> AllMedia();

        /// <summary>
        /// Deletes a media from the store.
        /// </summary>
        /// <param name="mediaId">The id of the media to delete.</param>
        EntityResult<Media> DeleteMedia(Guid mediaId);

        /// <summary>
        /// Deletes a media from the store.
        /// </summary>
        /// <param name="media">The media to delete.</param>
        EntityResult<Media> DeleteMedia(Media media);
    }
}
