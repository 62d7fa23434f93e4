// Stand-in for the JW Player script: jwplayer(id).setup({...}) puts an HTML5 video of the
// given file, poster image, width, height and autostart into the element.
function jwplayer(id) {
  return {
    setup: function (options) {
      var element = document.getElementById(id), video = document.createElement('video');
      video.src = options.file;
      if (options.image) video.poster = options.image;
      video.width = parseInt(options.width, 10);
      video.height = parseInt(options.height, 10);
      video.controls = true;
      video.autoplay = String(options.autostart) === 'true';
      element.innerHTML = '';
      element.appendChild(video);
      return video;
    }
  };
}
