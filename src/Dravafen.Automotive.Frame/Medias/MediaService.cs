/*
 * Stores the media rows (vehicle photos and their sizes). Reads go to the repository, or through
 * the cache when asked, under app.media. keys; every insert, update or delete publishes an entity
 * event, on which the cache consumer removes those keys and the items' keys. A write that the
 * repository reports as not done, or that throws, gives a failed result with the reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravafen.Automotive.Common.Caching;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Data;
using Dravafen.Web.Frame.Caching;

namespace Dravafen.Automotive.Frame.Medias
{
    public class MediaService : IMediaService
    {
        private readonly IRepository<Media> _mediaRepository;
        private readonly IEventPublisher _eventPublisher;

        public MediaService(IRepository<Media> mediaRepository, IEventPublisher eventPublisher)
        {
            _mediaRepository = mediaRepository;
            _eventPublisher = eventPublisher;
        }

        public virtual EntityResult<Media> InsertMedia(Media media)
        {
            if (media == null)
            {
                throw new ArgumentNullException("media");
            }

            try
            {
                // The id is made here when the caller left it empty, so the row is never saved
                // under the empty Guid.
                if (media.MediaId == Guid.Empty)
                {
                    media.MediaId = Guid.NewGuid();
                }
                if (!_mediaRepository.Insert(media))
                {
                    return EntityResult<Media>.Failed().AddError("The media was not inserted.");
                }

                _eventPublisher.EntityInserted(media);
                return EntityResult<Media>.Succeeded(media);
            }
            catch (Exception ex)
            {
                return EntityResult<Media>.Failed(ex);
            }
        }

        public virtual EntityResult<Media> UpdateMedia(Media media)
        {
            if (media == null)
            {
                throw new ArgumentNullException("media");
            }

            try
            {
                if (!_mediaRepository.Update(media))
                {
                    return EntityResult<Media>.Failed().AddError("The media was not updated.");
                }

                _eventPublisher.EntityUpdated(media);
                return EntityResult<Media>.Succeeded(media);
            }
            catch (Exception ex)
            {
                return EntityResult<Media>.Failed(ex);
            }
        }

        /// <summary>
        /// Without the cache the media comes tracked by the request's context, so changes to it are
        /// saved by the next update; from the cache it is a shared copy that must not be changed.
        /// </summary>
        public virtual Media FindMedia(Guid mediaId, bool cached = false)
        {
            if (!cached)
            {
                return _mediaRepository.Get(x => x.MediaId == mediaId);
            }

            return _mediaRepository.Table
                .Where(x => x.MediaId == mediaId)
                .CachedOne(string.Format(CacheKeys.MediaById, mediaId));
        }

        public virtual Media FindMedia(string mediaName, bool cached = false)
        {
            if (string.IsNullOrEmpty(mediaName))
            {
                return null;
            }

            if (!cached)
            {
                return _mediaRepository.Get(x => x.MediaName == mediaName);
            }

            return _mediaRepository.Table
                .Where(x => x.MediaName == mediaName)
                .CachedOne(string.Format(CacheKeys.MediaByName, mediaName));
        }

        /// <summary>
        /// The media whose initial name (the name of the uploaded file they were made from) begins
        /// with the given one, oldest first; none for a null or empty name.
        /// </summary>
        public virtual IEnumerable<Media> FindByInitial(string initialName, bool cached = false)
        {
            if (string.IsNullOrEmpty(initialName))
            {
                return Enumerable.Empty<Media>();
            }

            var query = _mediaRepository.Table
                .Where(x => x.InitialName.StartsWith(initialName))
                .OrderBy(x => x.CreatedOn);

            if (!cached)
            {
                return query.ToList();
            }

            return query.Cached(string.Format(CacheKeys.MediaByInitial, initialName));
        }

        public virtual IEnumerable<Media> AllMedia()
        {
            return _mediaRepository.Table.ToList();
        }

        public virtual EntityResult<Media> DeleteMedia(Guid mediaId)
        {
            var media = FindMedia(mediaId);
            if (media == null)
            {
                return EntityResult<Media>.Failed().AddError(string.Format("No media has the id {0}.", mediaId));
            }

            return DeleteMedia(media);
        }

        public virtual EntityResult<Media> DeleteMedia(Media media)
        {
            if (media == null)
            {
                throw new ArgumentNullException("media");
            }

            try
            {
                if (!_mediaRepository.Delete(media))
                {
                    return EntityResult<Media>.Failed().AddError("The media was not deleted.");
                }

                _eventPublisher.EntityDeleted(media);
                return EntityResult<Media>.Succeeded(media);
            }
            catch (Exception ex)
            {
                return EntityResult<Media>.Failed(ex);
            }
        }
    }
}
