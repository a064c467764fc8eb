#!/usr/bin/python3
"""Stand-in for an RTSP IP camera (a device): GStreamer's RTSP server streams the image file named
on the command line, as H.264, at rtsp://127.0.0.1:8554/cam."""
import sys

import gi

gi.require_version("Gst", "1.0")
gi.require_version("GstRtspServer", "1.0")
from gi.repository import GLib, Gst, GstRtspServer

Gst.init(None)
server = GstRtspServer.RTSPServer(address="127.0.0.1", service="8554")
factory = GstRtspServer.RTSPMediaFactory()
factory.set_launch(f'( filesrc location="{sys.argv[1]}" ! decodebin ! imagefreeze ! videoconvert '
                   '! x264enc tune=zerolatency ! rtph264pay name=pay0 pt=96 )')
factory.set_shared(True)
server.get_mount_points().add_factory("/cam", factory)
server.attach(None)
GLib.MainLoop().run()
