// Stand-in for the jQuery media plug-in: $('a.media').media() replaces each link by an HTML5
// video of its href, sized by the {width:.., height:..} of its class (jquery.metadata.js).
(function ($) {
  $.fn.media = function () {
    return this.each(function () {
      var size = $(this).metadata();
      $(this).replaceWith($('<video controls="controls"></video>').attr({ src: this.href, width: size.width, height: size.height }));
    });
  };
})(jQuery);
